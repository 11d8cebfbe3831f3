/*
 * Keeps a static list of every currently enabled DeadPerson, added on enable and removed on
 * disable.
 */
using System.Collections.Generic;
using UnityEngine;
public class DeadPerson : MonoBehaviour
{
    public static readonly List<DeadPerson> AllDeadPeople = new List<DeadPerson>();

    public void OnEnable()
    {
        AllDeadPeople.Add(this);
    }

    public void OnDisable()
    {
        AllDeadPeople.Remove(this);
    }
}

/*
 * Keeps a static list of every currently enabled Person; the bridge prefab carries one.
 */
using System.Collections.Generic;
using UnityEngine;
public class Person : MonoBehaviour
{
    public static readonly List<Person> AllPeople = new List<Person>();

    public void OnEnable()
    {
        AllPeople.Add(this);
    }

    public void OnDisable()
    {
        AllPeople.Remove(this);
    }
}

/*
 * On Awake it becomes the static Instance and keeps its object across level loads.
 */
using UnityEngine;
public class PersistantObject : MonoBehaviour
{
    public static PersistantObject Instance;

    public void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }
}

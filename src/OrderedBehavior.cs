/*
 * Lets subclasses define public parameterless Awake0, OnLoadShip and Update0, found by reflection
 * on the runtime type and skipped when absent. Each Update calls OnLoadShip before Update0.
 */
using UnityEngine;
public class OrderedBehavior : MonoBehaviour
{
    public void Awake()
    {
        Call("Awake0");
    }

    public void Update()
    {
        Call("OnLoadShip");
        Call("Update0");
    }

    private void Call(string methodName)
    {
        // GetMethod by name alone finds public methods only and throws AmbiguousMatchException
        // when the name is overloaded.
        System.Reflection.MethodInfo method = GetType().GetMethod(methodName);
        if (method != null)
            method.Invoke(this, null);
    }
}

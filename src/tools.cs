/*
 * Static helpers that map integer flags to booleans and toggle object activity.
 */
using System;
using UnityEngine;

[Serializable]
public class tools
    :
    MonoBehaviour
{
    public static bool int_to_bool(int i)
    {
        return i == 1;
    }
    public static bool int_to_bool_inverse(int i)
    {
        return i == 0;
    }
    public static void activate_obj(GameObject obj, int val)
    {
        // Inverse mapping: val 0 activates the object and its children, and any other value
        // deactivates them.
        bool state = int_to_bool_inverse(val);
        obj.SetActiveRecursively(state);
    }
}

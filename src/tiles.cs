/*
 * Spawns each assigned effect prefab, independently and in order fx_1 to fx_3, at this object's
 * position offset by the prefab's own stored position, with no rotation.
 */
using System;
using UnityEngine;

[Serializable]
public class tiles
    :
    MonoBehaviour
{
    public Transform fx_1 = null;
    public Transform fx_2 = null;
    public Transform fx_3 = null;
    public virtual void spawn_particle()
    {
        GameObject spawned = null;
        if (fx_1)
        {
            // The prefab's stored position acts as an offset: a tile at (2,0,0) with fx_1 stored
            // at (0,1,0) spawns it at (2,1,0).
            spawned = UnityEngine.Object.Instantiate(fx_1, transform.position + new Vector3(fx_1.transform.position.x, fx_1.transform.position.y, fx_1.transform.position.z), Quaternion.identity) as GameObject;
        }
        if (fx_2)
        {
            spawned = UnityEngine.Object.Instantiate(fx_2, transform.position + new Vector3(fx_2.transform.position.x, fx_2.transform.position.y, fx_2.transform.position.z), Quaternion.identity) as GameObject;
        }
        if (fx_3)
        {
            spawned = UnityEngine.Object.Instantiate(fx_3, transform.position + new Vector3(fx_3.transform.position.x, fx_3.transform.position.y, fx_3.transform.position.z), Quaternion.identity) as GameObject;
        }
    }
}

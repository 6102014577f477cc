/*
 * Holds one room's doors, charger slots and prefabs. SpawnMonster places the Roomba prefab at a
 * random offset around the room and instantiates a copy. SpawnMonsterRechargeBase puts a charging
 * station in a random unused slot. One second after Start, DoorCleanup removes every door whose
 * collider is still solid. The room's textures must be set before then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Room : MonoBehaviour
{
    [Header("Room Properties")]
    public string Name = "Room";
    public int DoorCount;
    public bool HasMonster;
    public bool HasMonsterBase;

    [Header("Room slots")]
    public List<GameObject> Doors = new List<GameObject>();
    public List<GameObject> BaseSpawns = new List<GameObject>();

    [Header("Room props")]
    public GameObject Roomba;
    public GameObject RoombaChargingStation;

    public TextureManager.RoomTextures textures;

    private void Start()
    {
        StartCoroutine(DoorCleanup());
    }

    private IEnumerator DoorCleanup()
    {
        // The delay gives each door's Teleport time to touch a neighbouring door and turn its
        // collider into a trigger. Doors that never did are destroyed, and wall_4 gets the Window
        // material.
        yield return new WaitForSeconds(1f);
        foreach (var door in Doors)
        {
            if (!door.GetComponent<BoxCollider>().isTrigger)
            {
                Destroy(door);
                transform.Find("TheRoom_mesh")
                    .Find("wall_4")
                    .GetComponent<Renderer>().material = textures.Window;
            }
        }
    }

    public GameObject SpawnMonster(bool rampageRespawn = false)
    {
        HasMonster = true;
        if (!rampageRespawn)
        {
            // The prefab's own transform is moved, and Instantiate copies that position. Float
            // ranges give any offset within plus or minus 4.
            Roomba.transform.position =
                new Vector3(
                    transform.position.x + Random.Range(-4f, 4f),
                    transform.position.y,
                    transform.position.z + Random.Range(-4f, 4f));
        }
        else
        {
            // The integer overload excludes its maximum, so offsets here are whole numbers from -4
            // to 3.
            Roomba.transform.position = 
                new Vector3(
                    transform.position.x + Random.Range(-4, 4),
                    transform.position.y,
                    transform.position.z + Random.Range(-4, 4));
        }
        return Instantiate(Roomba);
    }

    public GameObject SpawnMonsterRechargeBase()
    {
        // The chosen slot is removed, so each call on the same room uses a different slot.
        int toRemove = Random.Range(0, BaseSpawns.Count);
        GameObject node =  BaseSpawns[toRemove];
        BaseSpawns.RemoveAt(toRemove);
        GameObject base_ = Instantiate(RoombaChargingStation, node.transform);
        // The station is turned to match the slot's orientation.
        base_.transform.rotation = node.transform.rotation;

        return base_;
    }
}

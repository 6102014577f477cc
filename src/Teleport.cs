/*
 * Links a door to another door. On first touching a Door-tagged collider, it records that
 * collider's object as TeleportTarget and becomes a unit trigger. After that, a Player entering
 * the trigger triggers a room change in the GameController. The player is then placed at the
 * target, turned 90 degrees.
 */
using UnityEngine;

public class Teleport : MonoBehaviour
{
    public GameObject GameController;
    public GameObject TeleportTarget;
    public bool CanTeleport = true;

    void Start()
    {
        GameController = GameObject.FindGameObjectWithTag("GameController");
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Door")
        {
            TeleportTarget = collision.collider.gameObject;
            GetComponent<BoxCollider>().size = new Vector3(1, 1, 1);
            GetComponent<BoxCollider>().center = new Vector3(0, 0, 0);
            GetComponent<BoxCollider>().isTrigger = true;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (CanTeleport && other.gameObject.tag == "Player")
        {
            // Rooms sit two levels above their doors.
            GameObject oldRoom = transform.parent.parent.gameObject;
            
            // The room change happens before PreviousRoom is set, with monster spawning allowed.
            GameController.GetComponent<GameController>().RoomChange(TeleportTarget.transform.parent.parent.gameObject, true);

            
            GameController.GetComponent<GameController>().PreviousRoom = oldRoom;
            oldRoom.GetComponent<Room>().HasMonster = false;
            // Disabling the target stops the arrival from sending the player straight back. It
            // re-enables when the player leaves that trigger.
            TeleportTarget.GetComponent<Teleport>().CanTeleport = false;
            other.transform.position = TeleportTarget.transform.position;
            other.transform.rotation = TeleportTarget.transform.rotation;

            other.transform.rotation *= Quaternion.AngleAxis(90, transform.up);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (!CanTeleport && other.gameObject.tag == "Player")
        {
            CanTeleport = true;
        }
    }
}

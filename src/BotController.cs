/*
 * Moves a spawned bot toward the object named Player on the ground plane and reports a touch with
 * a Player-tagged collider to the GameController's DamagePlayer. CanMove gates both the movement
 * and the damage. SlowMute clears CanMove and fades the audio.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BotController : MonoBehaviour
{
    public float WalkingSpeed = 5;
    public float RotationSpeedMultiplier = 5;
    /// <summary>
    /// A value above zero schedules the bot's destruction that many seconds after Start. A value of
    /// zero or less keeps it alive.
    /// </summary>
    public float DespawnTimer = 30;

    private bool CanMove = true;
    private GameObject Target;
    private GameObject GameController;

    public AudioSource Audio;

    private void Start()
    {
        GameController = GameObject.FindGameObjectWithTag("GameController");
        Target = GameObject.Find("Player");
        if (DespawnTimer > 0)
        {
            Destroy(this.gameObject, DespawnTimer);
        }
    }

    void Update()
    {
        Vector3 targetDir = Target.transform.position - transform.position;
        // Zeroing the height keeps the turn flat, so the bot never tilts up or down toward the
        // player.
        targetDir.y = 0;

        if (CanMove)
        {
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(targetDir), Time.deltaTime * RotationSpeedMultiplier);
        }

        if (CanMove)
        {
            transform.position += Time.deltaTime * WalkingSpeed * transform.forward;
        }
    }

    public IEnumerator SlowMute()
    {
        CanMove = false;
        float VolumeFromSource = Audio.volume;
        // The fade takes roughly 100 steps of 0.01 seconds each. For example, a volume of 1 gives
        // steps of 0.01. A volume of 0 skips the loop.
        float segment = VolumeFromSource / 100;
        for (float i = VolumeFromSource; i > 0; i -= segment)
        {
            yield return new WaitForSeconds(0.01f);
            Audio.volume = i;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // A bot stopped by SlowMute can no longer cause damage.
        if (other.tag == "Player" && CanMove)
        {
            GameController.GetComponent<GameController>().DamagePlayer();
        }
    }
}

using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour
{
    [Header("Room Locations")]

    public List<GameObject> RoomsLocations = new List<GameObject>();

    [Header("Rooms")]

    public List<GameObject> Rooms = new List<GameObject>();

    [Header("Game Settings")]

    [Tooltip("Set 4-8")]
    public int RoomCount = 4;

    [Tooltip("Set 1-9")]
    public int ProtagStartLives = 3;

    [Tooltip("Set 0-RoomCount")]
    public int MonsterRechargePointCount = 2;

    [Tooltip("Set 0-1f")]
    public float MonsterSpawnStartChance = .75f;

    [Tooltip("Set 0-100")]
    public int MonsterStartCharge = 100;

    public float MonsterRampageSpeed = 15f;


    [Header("Room prefab")]

    public GameObject RoomPrefab;
    public Canvas Canvas;

    [Header("Game Info - Do not edit")]

    public GameObject Player;
    public GameObject ActiveRoom;
    public GameObject PreviousRoom;
    public GameObject Monster;

    public int ProtagLives;
    public int MonsterCharge = 100;
    public int MonsterRechargePointsLeft;

    public bool ChargersDestroyed = false;
    public float MonsterSpawnChance;

    public List<GameObject> MonsterRechargePoints = new List<GameObject>();
    public List<GameObject> Lives = new List<GameObject>();
    public List<GameObject> Chargers = new List<GameObject>();
    public List<GameObject> BatteryBars = new List<GameObject>();

    [Header("UI and Textures")]

    public GameObject ExplosionPrefab;
    public AudioClip HitByRoombaNoise;
    public TextureManager.Manager TexturesManager;

    public GameObject Tutorial;
    public GameObject WarningText;

    public AudioClip VictorySound;
    public GameObject ConfettiSpawn;
    public GameObject Confetti;

    void Start()
    {
        TexturesManager = new TextureManager.Manager();
        Player = GameObject.FindGameObjectWithTag("Player");
        MonsterCharge = MonsterStartCharge;
        ProtagLives = ProtagStartLives;
        MonsterSpawnChance = MonsterSpawnStartChance;
        MonsterRechargePointsLeft = MonsterRechargePointCount;
        
        Lives.RemoveRange(ProtagStartLives, Lives.Count - ProtagStartLives);
        foreach (var live in Lives)
        {
            live.SetActive(true);
        }

        Chargers.RemoveRange(MonsterRechargePointCount, Chargers.Count - MonsterRechargePointCount);
        foreach (var charger in Chargers)
        {
            charger.SetActive(true);
        }
        
        for (int i = 0; i < RoomCount + 1; i++)
        {
            Rooms.Add(CreateRandomRoom(i, RoomPrefab, RoomsLocations[i]));
        }

        List<GameObject> viableRooms = new List<GameObject>();

        for (int i = 0; i < MonsterRechargePointCount; i++)
        {
            viableRooms.Add(Rooms[Random.Range(1, Rooms.Count)]);
        }
        foreach (var viableRoom in viableRooms)
        {
            MonsterRechargePoints.Add(viableRoom.GetComponent<Room>().SpawnMonsterRechargeBase());
        }
    }

    private void Update()
    {
        if (Input.anyKeyDown)
        {
            Tutorial.SetActive(false);
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SceneManager.LoadScene("MainMenu");
        }

        if (!WinInProgress && MonsterCharge <= 0)
        {
            WinInProgress = true;
            StartCoroutine(WinRoutine());
        }
    }

    private bool WinInProgress;

    private IEnumerator WinRoutine()
    {
        yield return new WaitForSeconds(0.75f);
        Player.GetComponent<PlayerController>().AudioSource.pitch = 1;
        Player.GetComponent<PlayerController>().AudioSource.PlayOneShot(VictorySound);
        Instantiate(Confetti, ConfettiSpawn.transform);
        if (Monster)
        {
            StartCoroutine(Monster.GetComponent<BotController>().SlowMute());
        }

        yield return new WaitForSeconds(2.5f);
        SceneManager.LoadScene("Win");
    }

    public void DamagePlayer()
    {
        ProtagLives -= 1;
        Lives[ProtagLives].GetComponent<Image>().color = new Color(255, 255, 255, 0.25f);
        Player.GetComponent<PlayerController>().AudioSource.pitch = Random.Range(.8f, 1.1f);
        Player.GetComponent<PlayerController>().AudioSource.PlayOneShot(HitByRoombaNoise);
        Player.transform.position = new Vector3(0, 2, 0);
        if (ProtagLives <= 0)
        {
            SceneManager.LoadScene("Lose");
        }
        PreviousRoom = ActiveRoom;
        if (ChargersDestroyed)
        {
            RoomChange(GameObject.Find("Room_0"), true);
        }
        else
        {
            RoomChange(GameObject.Find("Room_0"), false);
        }
    }

    public void RoomChange(GameObject activeRoom, bool canSpawnMonster)
    {
        ActiveRoom = activeRoom;

        Destroy(Monster);

        float dice = Random.value;
        if (canSpawnMonster && dice >= MonsterSpawnChance)
        {
            if (ChargersDestroyed && activeRoom.name == "Room_0")
            {
                Monster = activeRoom.GetComponent<Room>().SpawnMonster(true);
            }
            else
            {
                Monster = activeRoom.GetComponent<Room>().SpawnMonster();
            }
            if (ChargersDestroyed)
            {
                Monster.GetComponent<BotController>().WalkingSpeed = MonsterRampageSpeed;
            }
        }
    }

    public void DestroyCharger(GameObject charger)
    {
        
        MonsterRechargePointsLeft += -1;
        MonsterSpawnChance -= .15f;
        Chargers[MonsterRechargePointsLeft].GetComponent<Image>().color = new Color(255, 255, 255, 0.25f);
        Instantiate(ExplosionPrefab, charger.gameObject.transform.parent.transform);
        MonsterRechargePoints.Remove(charger);
        Destroy(charger);
        if (MonsterRechargePoints.Count == 0)
        {
            if (!Monster)
            {
                Monster = charger.gameObject.transform.parent.parent.parent.GetComponent<Room>().SpawnMonster();
            }
            Monster.GetComponent<BotController>().WalkingSpeed = MonsterRampageSpeed;

            ChangeStationsToBattery();
            ActivateMonsterDisCharge();
        }
    }

    private void ActivateMonsterDisCharge()
    {
        ChargersDestroyed = true;
        MonsterSpawnChance = 0f;
        StartCoroutine(Warning());
        StartCoroutine(Discharge());
    }

    private void ChangeStationsToBattery()
    {
        Chargers[0].transform.parent.gameObject.SetActive(false);
        BatteryBars[0].transform.parent.gameObject.SetActive(true);
    }

    private GameObject CreateRandomRoom(int order, GameObject room, GameObject roomLocation)
    {
        GameObject newRoom = Instantiate(room, roomLocation.transform);
        newRoom.name = string.Format("Room_{0}", order);
        foreach (var door in newRoom.GetComponent<Room>().Doors.Skip(1))
        {
            float size = 0f;
            if (order <= 8)
            {
                if (order <= 4)
                {
                    size = 20f;
                }
                else
                {
                    size = 64f;
                }
            }
            else if (order <= 16)
            {
                size = 100f;
            }
            door.GetComponent<BoxCollider>().size = new Vector3(size, 1, 1);
            door.GetComponent<BoxCollider>().center = new Vector3(-(size/2), 0, 0);
        }
        var textures = TexturesManager.GetRoomPackage();
        foreach (var door in newRoom.GetComponent<Room>().Doors)
        {
            door.GetComponent<Renderer>().material = textures.Door;
        }
        foreach (Transform child in newRoom.transform.Find("TheRoom_mesh"))
        {
            if (child.name == "Ground")
            {
                child.GetComponent<Renderer>().material = textures.Floor;
            }
            else
            {
                child.GetComponent<Renderer>().material = textures.Wall;
            }
        }
        newRoom.GetComponent<Room>().textures = textures;
        return newRoom;
    }

    private IEnumerator Discharge()
    {
        for (int i = MonsterStartCharge; i >= 0; i--)
        {
            MonsterCharge = i;
            if (i == 0)
            {
                BatteryBars[2].SetActive(false);
            }
            else if (i < 33)
            {
                BatteryBars[1].SetActive(false);
            }
            else if (i < 66)
            {
                BatteryBars[0].SetActive(false);
            }
            yield return new WaitForSeconds(.25f);
        }
    }

    private IEnumerator Warning()
    {
        Debug.Log("Warning");
        WarningText.SetActive(true);
        yield return new WaitForSeconds(2f);
        WarningText.SetActive(false);
    }
}

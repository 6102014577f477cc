/*
 * Loads the Game scene when Play is called; Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }

    public void Play()
    {
        SceneManager.LoadScene("Game");
    }
}

/*
 * Groups room materials. Manager builds six RoomTextures sets from Resources folders.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextureManager : MonoBehaviour
{
    public class Manager
    {
        public List<RoomTextures> Rooms = new List<RoomTextures>();

        public Manager()
        {
            Rooms.Add(new RoomTextures("Rooms/Office"));
            Rooms.Add(new RoomTextures("Rooms/Office2"));
            Rooms.Add(new RoomTextures("Rooms/Office3"));
            Rooms.Add(new RoomTextures("Rooms/Office4"));
            Rooms.Add(new RoomTextures("Rooms/Boards"));
            Rooms.Add(new RoomTextures("Rooms/Boards2")); 
        }

        public RoomTextures GetRoomPackage()
        {
            // The integer range excludes Count, so indexes run 0 to 5. Sets are not removed, so
            // several rooms can share one.
            return Rooms[Random.Range(0, Rooms.Count)];
        }

    }
    public class RoomTextures
    {
        public Material Floor;
        public Material Wall;
        public Material Window;
        public Material Door;

        public RoomTextures(string folderName)
        {
            LoadTextures(folderName);
        }

        /// <summary>
        /// Resources.Load returns null for a missing asset, which leaves that material field null.
        /// </summary>
        private void LoadTextures(string name)
        {
            Floor = Resources.Load<Material>($"{name}/Floor");
            Wall = Resources.Load<Material>($"{name}/Wall");
            Window = Resources.Load<Material>($"{name}/Window");
            Door = Resources.Load<Material>($"{name}/Door");
        }
    }
}

/*
 * Stores puzzle boards as JSON text in ".bytes" files and loads them back from the persistent data
 * folder, from assets held by the object pool, or from a raw JSON string, using Unity's
 * JsonUtility. SaveBoard builds a fresh record from a layout. When updating, it copies the
 * identity fields from the file of the currently selected board, counts the arrows on the live
 * board and writes the file. SaveBoardDefend reloads such a file, marks it as defending and sends
 * it to the online API with a PUT. Custom boards share the "<GameMode>_Custom_<guid>" naming that
 * GetCustomBoards matches.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections.Generic;
using EasyMobile.MiniJSON;

namespace Core
{
    /// <summary>
    /// JsonUtility turns each public field into a JSON key, so renaming a field stops existing
    /// saves and server data from loading into it.
    /// </summary>
    [System.Serializable]
    public class BoardSave
    {
        public GridMap Structure;
        /// <summary>
        /// Length of the layout's first dimension only, which SaveBoard takes from the structure
        /// array.
        /// </summary>
        public int Size;
        public bool PlayerMade;
        public string DateCreated;
        public string DateUpdated;
        /// <summary>
        /// Because the enum is written into the JSON, a saved board records which mode produced it.
        /// </summary>
        public GameMode GameMode;
        public string Name;
        public string Author;
        /// <summary>
        /// Decimal string of DateTime.Now.Ticks, taken when the board is first created and kept on
        /// later saves; it names the file and keys the online PUT.
        /// </summary>
        public string Guid;
        public int Wins;
        public int Fails;
        public bool Defending;
        /// <summary>
        /// Per-arrow counts filled by SaveBoard; when a board is played, they become the arrows the
        /// player may place.
        /// </summary>
        public DictionaryOfStringAndInt Items;
        public int Background;

        public BoardSave()
        {
            // Allocated here so SaveBoard can assign mapLayout straight away without a null check.
            Structure = new GridMap();
        }

        public static string[] GetCustomBoards(GameMode gameMode)
        {
            // Custom boards are matched by mode-prefixed names; for the Puzzle mode the pattern is
            // "Puzzle_Custom_*.bytes".
            string path = Application.persistentDataPath + "/";
            return Directory.GetFiles(path, Enum.GetName(typeof(GameMode), gameMode) + "_Custom_*.bytes");
        }

        public static string[] GetDefaultBoards(GameMode gameMode)
        {
            return ObjectPool.Instance.boards.GetAllAssetNames();
        }

        /// <summary>
        /// With two unlocked slots holding names "a" and "b", this returns {"guids":["a","b"]},
        /// taking names from the start of OnlineBoardNames.
        /// </summary>
        public static string GetDefendSlotStatsJsonString()
        {
            Dictionary<string, string[]> data = new Dictionary<string, string[]>();
            string[] guids = new string[GameManager.Profile.UnlockedOnlineSlots];
            for (int i = 0; i < GameManager.Profile.UnlockedOnlineSlots; i++)
            {
                guids[i] = GameManager.Profile.OnlineBoardNames[i];
            }
            data.Add("guids", guids);
            return Json.Serialize(data);
        }

        /// <summary>
        /// A missing file falls back to a blank board, whose Guid stays unset in the query string.
        /// </summary>
        public static void SaveBoardDefend(string boardName)
        {
            string path = Application.persistentDataPath + "/" + boardName + ".bytes";

            BoardSave tempBoardSave;
            string json = string.Empty;
            if (File.Exists(path))
            {
                StreamReader sr = File.OpenText(path);
                json = sr.ReadToEnd();
                tempBoardSave = JsonUtility.FromJson<BoardSave>(json);
                sr.Close();
            }
            else
            {
                tempBoardSave = new BoardSave();
                Debug.Log("No game saved!");
            }

            // Only these three fields change; everything else is sent exactly as it was read from
            // disk.
            tempBoardSave.Author = GameManager.Profile.AuthorName;
            tempBoardSave.Defending = true;
            tempBoardSave.DateUpdated = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            json = JsonUtility.ToJson(tempBoardSave);

            // The board's Guid selects the server record, and the body is the full JSON of the
            // board.
            UnityWebRequest request = new UnityWebRequest(GameManager.API_URL + "/boards?guid=" + tempBoardSave.Guid, "PUT");
            byte[] postData = System.Text.Encoding.UTF8.GetBytes(json);
            request.uploadHandler = new UploadHandlerRaw(postData);
            request.downloadHandler = new DownloadHandlerBuffer();

            request.SetRequestHeader("Authorization", "Bearer " + GameManager.AuthToken);
            request.SetRequestHeader("Content-Type", "application/json");
            request.chunkedTransfer = false;
            // Send starts the request and returns at once; the response in the buffer handler is
            // not read here.
            request.Send();
        }

        /// <summary>
        /// The create flag picks between minting a new identity and reusing the one stored in the
        /// file named by GameMenu.Instance.selectedBoardName.
        /// </summary>
        public static string SaveBoard(bool create, int[,] structure, bool playerMade, GameMode gameMode, string author, int background)
        {
            BoardSave tempBoardSave = new BoardSave();
            tempBoardSave.Items = new DictionaryOfStringAndInt();
            tempBoardSave.Structure.mapLayout = structure;
            tempBoardSave.Size = structure.GetLength(0);
            // This profile author is only a default; both branches below overwrite it.
            tempBoardSave.Author = GameManager.Profile.AuthorName;
            if (create)
            {
                tempBoardSave.PlayerMade = playerMade;
                tempBoardSave.DateCreated = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                tempBoardSave.Author = author;
                // Tick counts grow with time, so two boards created at different moments get
                // different guids.
                tempBoardSave.Guid = DateTime.Now.Ticks.ToString();
            }
            else
            {
                // For this path, selectedBoardName must name an existing file, because a null
                // result from LoadBoardFromFile would throw on the next line.
                BoardSave tempSave = LoadBoardFromFile(gameMode, GameMenu.Instance.selectedBoardName);
                tempBoardSave.PlayerMade = tempSave.PlayerMade;
                tempBoardSave.DateCreated = tempSave.DateCreated;
                tempBoardSave.Author = tempSave.Author;
                tempBoardSave.Guid = tempSave.Guid;
            }
            tempBoardSave.DateUpdated = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            tempBoardSave.GameMode = gameMode;
            tempBoardSave.Background = background;

            // The four keys are seeded with zero so the += below never meets a missing key.
            tempBoardSave.Items.Add(Item.ArrowNorth, 0);
            tempBoardSave.Items.Add(Item.ArrowEast, 0);
            tempBoardSave.Items.Add(Item.ArrowSouth, 0);
            tempBoardSave.Items.Add(Item.ArrowWest, 0);

            // Arrows are counted from the live GameManager.Board, not from the structure argument;
            // cells holding any other value are ignored.
            for (int i = 0; i < GameManager.Board.Structure.GetLength(0); i++)
            {
                for (int j = 0; j < GameManager.Board.Structure.GetLength(1); j++)
                {
                    switch (GameManager.Board.Structure[i, j])
                    {
                        case (int)Item.ArrowNorth:
                            tempBoardSave.Items[Item.ArrowNorth] += 1;
                            break;
                        case (int)Item.ArrowEast:
                            tempBoardSave.Items[Item.ArrowEast] += 1;
                            break;
                        case (int)Item.ArrowSouth:
                            tempBoardSave.Items[Item.ArrowSouth] += 1;
                            break;
                        case (int)Item.ArrowWest:
                            tempBoardSave.Items[Item.ArrowWest] += 1;
                            break;
                    }
                }
            }

            // With Guid "123" in Puzzle mode, the file is
            // "<persistentDataPath>/Puzzle_Custom_123.bytes", and both Name and the return value
            // are "Puzzle_Custom_123".
            string guid = String.Format("{0}", tempBoardSave.Guid);
            string path = Application.persistentDataPath + "/" + System.Enum.GetName(typeof(GameMode), gameMode) + "_Custom_" + guid + ".bytes";
            guid = System.Enum.GetName(typeof(GameMode), gameMode) + "_Custom_" + guid;
            tempBoardSave.Name = guid;
            // A PlayerPrefs entry keyed by the board name is reset to zero on every save.
            PlayerPrefs.SetInt(guid, 0);
            string json = JsonUtility.ToJson(tempBoardSave);
            File.WriteAllText(path, json);

            GetCustomBoards(gameMode);

            return guid;
        }

        public static BoardSave LoadBoardFromAsset(GameMode gameMode, string boardName)
        {
            TextAsset bytes = ObjectPool.Instance.boards.LoadAsset<TextAsset>(boardName + ".bytes");
            return JsonUtility.FromJson<BoardSave>(bytes.text);
        }

        public static BoardSave LoadBoardFromJSON(string jsonString)
        {
            return JsonUtility.FromJson<BoardSave>(jsonString);
        }

        public static BoardSave LoadBoardFromFile(GameMode gameMode, string boardName)
        {
            // boardName is the name without its extension, as in the value SaveBoard returns.
            string path = Application.persistentDataPath + "/" + boardName + ".bytes";

            if (File.Exists(path))
            {
                StreamReader sr = File.OpenText(path);
                BoardSave tempSave = JsonUtility.FromJson<BoardSave>(sr.ReadToEnd());
                sr.Close();
                return tempSave;
            }
            else
            {
                Debug.Log("No game saved!");
                // Callers must handle null; none of the GameManager loaders do.
                return null;
            }
        }
    }
}

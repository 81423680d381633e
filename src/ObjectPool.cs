/*
 * Acts as a scene-wide singleton that starts up the mobile services, downloads content and reuses
 * GameObjects. Awake initialises the runtime and ad consent, starts two coroutines (fetching an
 * auth token and loading the boards asset bundle), fills one queue per pool from the inspector
 * list, and then creates and loads the PlayerProfile. SpawnFromPool hands out queued objects.
 * Board-piece tags are held in Spawns until EnqueueAll or EnqueueAndRemoveSpawns returns them. The
 * class also switches the board ground material and gates orbit-camera movement.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.Networking;
using Core;
using TMPro;
using Shapes2D;
using Cinemachine;
using EasyMobile;

public class ObjectSpawnStats {
    public int Type;
    public int StartLevel;
    public int MaxPerTile;
    public float Probability;
}

/// <summary>
/// Receives the jwt field when JsonUtility parses the auth response.
/// </summary>
public class JwtAuth {
  public string jwt;
}

public class ObjectPool : MonoBehaviour {
  public static ObjectPool Instance;
  public Dictionary<string, ObjectSpawnStats> SpawnStats;
  public CinemachineVirtualCamera vcam;
  public CinemachineVirtualCamera vcam2;
  public Camera PreviewCamera;
  public Material Disabled;
  public Material Enabled;
  public Material BoardBgGrass;
  public Material BoardBgBeach;
  public Material BoardBgSnow;
  public Material BoardBgCandy;
  public GameObject BoardGround;
  public int Background;
  public AssetBundle boards;
  [System.Serializable]
  public class Pool {
    public string tag;
    public GameObject prefab;
    public int size;
  }
  private System.Collections.IEnumerator GetAssetBundle() {
    UnityWebRequest www = UnityWebRequestAssetBundle.GetAssetBundle("https://data.boards.example/download/boards");
    yield return www.SendWebRequest();

    // If the download fails, the copy bundled in StreamingAssets is used. boards stays null until
    // this coroutine completes.
    if (www.isNetworkError || www.isHttpError) {
      boards = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/boards");
    }
    else {
      boards = DownloadHandlerAssetBundle.GetContent(www);
    }
    www.Dispose();
  }

  public int TravellerLimit = 200;

   void OnEnable() {
     GameServices.UserLoginSucceeded += OnUserLoginSucceeded;
     GameServices.UserLoginFailed += OnUserLoginFailed;
   }

   void OnDisable() {
     GameServices.UserLoginSucceeded -= OnUserLoginSucceeded;
     GameServices.UserLoginFailed -= OnUserLoginFailed;
   }
   /// <summary>
   /// Both login callbacks use the local user's id as AuthorName, or "anonymous" when there is no
   /// local user.
   /// </summary>
   void OnUserLoginSucceeded() {
     var profile = GameServices.LocalUser;

     if (profile != null) {
       GameManager.Profile.AuthorName = profile.id;
     } else {
       GameManager.Profile.AuthorName = "anonymous";
     }
   }

   void OnUserLoginFailed() {
     var profile = GameServices.LocalUser;

     if (profile != null) {
        GameManager.Profile.AuthorName = profile.id;
     } else {
       GameManager.Profile.AuthorName = "anonymous";
     }
   }

  public void ToggleBackground() {
    Background++;
    // Wraps 0 through 3. For example, 3 becomes 4 and then 4 % 4 = 0, which is grass.
    Background = Background % 4;
    SetBackground(Background);
  }

  public void SetBackground(int bg) {
    Background = bg;
    // Only the first material slot is swapped. The array is assigned back afterwards because
    // changing the returned array alone does not update the renderer.
    Material[] materials = Instance.BoardGround.GetComponent<Renderer>().sharedMaterials;
    switch (bg) {
      case 0:
        materials[0] = Instance.BoardBgGrass;
        break;
      case 1:
        materials[0] = Instance.BoardBgBeach;
        break;
      case 2:
        materials[0] = Instance.BoardBgSnow;
        break;
      case 3:
        materials[0] = Instance.BoardBgCandy;
        break;
      // Values outside 0–3 show grass, but Background keeps the value that was passed in.
      default:
        materials[0] = Instance.BoardBgGrass;
        break;
    }
    Instance.BoardGround.GetComponent<Renderer>().sharedMaterials = materials;
  }

  public List<Pool> pools;
  public Dictionary<string, Pool> poolsDict;
  private List<GameObject> Spawns = new List<GameObject>();
  public Dictionary<string, Queue<GameObject>> poolDictionary;
  private IEnumerator GetAuthToken()
  {
    string jsonString = "{\"identifier\":\"player\",\"password\":\"" + GameManager.API_Password + "\"}";
    UnityWebRequest request = new UnityWebRequest(GameManager.API_URL + "/auth/local", "POST");
    byte[] bodyRaw = new System.Text.UTF8Encoding().GetBytes(jsonString);
    request.uploadHandler = new UploadHandlerRaw(bodyRaw);
    request.downloadHandler = new DownloadHandlerBuffer();
    request.SetRequestHeader("Content-Type", "application/json");
    request.chunkedTransfer = false;
    yield return request.Send();

    if (request.isNetworkError || request.isHttpError)
    {
    }
    else
    {
      // On success the token goes into GameManager.AuthToken. When the request fails, AuthToken
      // keeps whatever value it had.
      var auth = JsonUtility.FromJson<JwtAuth>(request.downloadHandler.text);
      GameManager.AuthToken = auth.jwt;
    }
    request.Dispose();
  }
  void Awake() {
    if (!RuntimeManager.IsInitialized()) {
      RuntimeManager.Init();
    }
    
    Advertising.GrantDataPrivacyConsent();

    Advertising.GrantDataPrivacyConsent(AdNetwork.AdMob);

    Advertising.GrantDataPrivacyConsent(AdNetwork.UnityAds);

    Advertising.LoadInterstitialAd();

    StartCoroutine(GetAuthToken());
    StartCoroutine(GetAssetBundle());
    Instance = this;
    poolDictionary = new Dictionary<string, Queue<GameObject>>();
    poolsDict = new Dictionary<string, Pool>();
    foreach (Pool pool in pools) {
      // A duplicate tag in the inspector list makes Add throw, and the rest of Awake does not run.
      poolsDict.Add(pool.tag, pool);
    }

    foreach (KeyValuePair<string, Pool> kvp in poolsDict) {
      Queue<GameObject> objectPool = new Queue<GameObject>();
      for (int i = 0; i < kvp.Value.size; i++) {
        // Each pool is filled with size inactive instances ahead of time.
        GameObject obj = Instantiate(kvp.Value.prefab);
        obj.name = kvp.Value.tag;
        obj.SetActive(false);
        objectPool.Enqueue(obj);
      }

      poolDictionary.Add(kvp.Value.tag, objectPool);
    }
    GameManager.Profile = new PlayerProfile();

    GameServices.Init();
    
    var isInitialized = InAppPurchasing.IsInitialized();
    // Load runs after GameServices.Init and reads PlayerPrefs, so it needs GameMenu.Instance for
    // its hops display.
    GameManager.Profile.Load();
  }

  void Start()
  {
  }

  public GameObject SpawnFromPool(string tag, Vector3 position, Vector3 rotation) {
    if (!poolDictionary.ContainsKey(tag)) {
      // An unknown tag returns null, so callers must check the result.
      return null;
    }

    // An empty queue grows by one new instance, so a pool never runs out. It only grows.
    if (poolDictionary[tag].Count <= 0) {
      GameObject obj = Instantiate(poolsDict[tag].prefab);
      obj.name = poolsDict[tag].tag;
      obj.SetActive(false);
      poolDictionary[tag].Enqueue(obj);
    }

    GameObject objectToSpawn = poolDictionary[tag].Dequeue();

    objectToSpawn.transform.position = position;
    objectToSpawn.transform.eulerAngles = rotation;
    objectToSpawn.SetActive(true);

    // Board-piece tags are kept out of the queue until they are returned explicitly. Every other
    // tag goes straight to the back of its queue, so with size N the N+1th spawn moves the first
    // object again, even if it is still active.
    if (!tag.Equals("Hop") &&
        !tag.Equals("Fox") &&
        !tag.Equals("WallBuild") &&
        !tag.Equals("Wall") &&
        !tag.Equals("WallPreview") &&
        !tag.Equals("Block") &&
        !tag.Equals("BlockBuild") &&
        !tag.Equals("Spawner") &&
        !tag.Equals("Spike") &&
        !tag.Equals("Tile") &&
        !tag.Equals("Thin") &&
        !tag.Equals("Goal")) {
      poolDictionary[tag].Enqueue(objectToSpawn);
    }
    else {
      Spawns.Add(objectToSpawn);
    }
    return objectToSpawn;
  }

  public void EnqueueAll() {
    foreach (GameObject gameObject in Spawns) {
      gameObject.SetActive(false);
      // Looks up the queue by object name, so renaming a spawned object makes this lookup fail.
      // Spawns is cleared only after the loop because it cannot change while foreach walks it.
      Instance.poolDictionary[gameObject.name].Enqueue(gameObject);
    }
    Spawns.Clear();
  }

  /// <summary>
  /// Does not deactivate the object. Callers must do that before or after returning it.
  /// </summary>
  public void EnqueueAndRemoveSpawns(string tag, GameObject obj) {
    Instance.poolDictionary[tag].Enqueue(obj);
    Spawns.Remove(obj);
  }

  public void EnableCameraMovement() {

    // Cancelling first means repeated calls restart the 0.5 s delay instead of stacking calls.
    CancelInvoke("DelayedEnableCameraMovement");
    Invoke("DelayedEnableCameraMovement", 0.5f);
  }

  public void DisableCameraMovement() {
    // Cancels any pending enable so a delayed call cannot undo this freeze.
    CancelInvoke("DelayedEnableCameraMovement");
    Instance.vcam2.GetCinemachineComponent<CinemachineOrbitalTransposer>().m_XAxis.m_MaxSpeed = 0f;
  }

  /// <summary>
  /// Called by name through Invoke, so renaming it stops the delayed enable from running.
  /// </summary>
  public void DelayedEnableCameraMovement() {
    Instance.vcam2.GetCinemachineComponent<CinemachineOrbitalTransposer>().m_XAxis.m_MaxSpeed = 300f;
  }
}

/*
 * Signs a player in with a Facebook token through Firebase Auth. It then loads the player's saved
 * world, level and per-level flower ranks from the Realtime Database, and writes progress back.
 * The state lives on the first instance created, which the static members and the nested
 * SavedLevelFlowers reach through instance. After sign-in, GetUser fills user and LoadData reads
 * users/{uid`}. Missing fields trigger a one-time DefaultSave, which then calls LoadData again.
 * Results go out through the _AfterLoad delegate, and in GameScene WorldManager is given SaveLevel
 * as its save action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SaveOnlineDataControl : MonoBehaviour 
{
	private static SaveOnlineDataControl instance = null;
	private AfterLoad _AfterLoad;
	/// <summary>
	/// Highest world and level saved. The first load sets them to 0,0, and only Save_Level raises
	/// them, when progress moves forward.
	/// </summary>
	SavedLevel userLevel;
	bool hasLoadedUserData = false;
	[System.Serializable]
	public class SavedLevel
	{
		public int world;
		public int level;

		public SavedLevel(int w, int l)
		{
			this.world = w;
			this.level = l;
		}
	}
	[System.Serializable]
	public class SavedLevelFlowers
	{
		/// <summary>
		/// Three ranks per level, serialized by JsonUtility under the field name rank; DefaultStars
		/// and DefaultSave start each at -1.
		/// </summary>
		public int[] rank;
		public SavedLevelFlowers(int[] ranks)
		{
			this.rank = ranks;
		}

		internal void SetLevelStats(int levelNum, int worldNum)
		{
			// Replaces rank with the stars WorldManager holds for this level; the key must exist
			// in that dictionary.
			rank = instance.collectedStars[WorldManager.starKeyGen(levelNum, worldNum)];
		}

		internal void RetrieveStar(ref Dictionary<string,int[]> starData, int levelNum, int worldNum) {
			// Dictionary.Add throws if the key is already there, so starData must be new for each
			// load.
			starData.Add(WorldManager.starKeyGen(levelNum, worldNum), rank);
		}
	}

	internal static void AddAfterLoad(AfterLoad loadAction)
	{
		// Handlers are combined, so one added twice is called twice until it is removed twice.
		instance._AfterLoad += loadAction;
	}

	internal static void RemoveAfterLoad(AfterLoad loadAction)
	{
		instance._AfterLoad -= loadAction;
	}

	/// <summary>
	/// Returns the loaded ranks for the level when they exist, otherwise the stars array passed in.
	/// </summary>
	internal static int[] GetStarData(int levelID, int worldID, int[] stars)
	{
		string starkey = WorldManager.starKeyGen(levelID, worldID);

		if (instance.starData.ContainsKey(starkey))
		{
			return instance.starData[starkey];
		}

		Debug.Log("NULL");
		return stars;
	}


	 public Dictionary<string, int[]> collectedStars { get { return instance.worldManager.CollectedStars; } }
    

     WorldManager worldManager;

	void Awake()
    {

			// Only the first instance becomes instance. A later one still runs the scene check
			// below, but writes to the first.
			if (instance == null)
			    instance = this;


		// In GameScene the WorldManager on the LevelSelectState object is looked up and given
		// SaveLevel as its save action.
		if (SceneManager.GetActiveScene().name == "GameScene")
		{ 
			instance.worldManager = GameObject.Find("LevelSelectState").GetComponent<WorldManager>();
			instance.worldManager.SetSaveLevelAction(instance.SaveLevel);
		}


    }

	public static bool HasLoadedUserData {
		get {
			return instance.hasLoadedUserData;
		}
	}

	public static int SavedLevelNumber
	{
		get
		{
			// Throws until LoadData has set userLevel.
			return instance.userLevel.level;
		}
	}

	public static int SavedWorldNumber
	{
		get
		{
			return instance.userLevel.world;
		}
	}

	/// <summary>
	/// Exchanges the Facebook access token for a Firebase credential and signs in asynchronously.
	/// On cancel or fault, isLoading is cleared, _AfterLoad gets Failed and an error message is
	/// shown. On success signedIN is set, then GetUser and LoadData run.
	/// </summary>
	internal void SignIn(AccessToken aToken)
    {
		isLoading = true;
		Debug.Log("signed in attempt");
			signedIN = false;

            try
            {
            if (SceneManager.GetActiveScene().name != "GameScene")
                Debug.Log("Tried to Sign in");

			   

			auth = FirebaseAuth.DefaultInstance;
			reference = FirebaseDatabase.DefaultInstance.RootReference;
			Credential credential = FacebookAuthProvider.GetCredential(aToken.TokenString);
            auth.SignInWithCredentialAsync(credential).ContinueWith(task =>
            {


                if (task.IsCanceled)
                {
					
					Debug.LogError("SignInWithCredentialAsync was canceled.");
					isLoading = false;
					if (instance._AfterLoad != null)
					{
						instance._AfterLoad(AfterLoadResult.Failed, null);
					}
					ErrorMessageInstance.ShowErrorMessage("SIGN-IN CANCELLED");
					return;
                }
                if (task.IsFaulted)
                {
					Debug.LogError("SignInWithCredentialAsync encountered an error: " + task.Exception);
					isLoading = false;
					if (instance._AfterLoad != null)
					{
						instance._AfterLoad(AfterLoadResult.Failed, null);
					}
					ErrorMessageInstance.ShowErrorMessage("SIGN-IN FAULT");
					return;
                }

                Firebase.Auth.FirebaseUser newUser = task.Result;
				signedIN = true;
				instance.GetUser();
				instance.LoadData();
			});

			
		}
		catch (Exception)
		{
			ErrorMessageInstance.ShowErrorMessage("SIGN-IN FAILED");
		}
		finally
		{
			// Runs as soon as the sign-in has started, before the continuation. Unless signedIN is
			// already set by then, isLoading is cleared here.
			if (!signedIN)
				isLoading = false;
		}

    }

	/// <summary>
	/// Reports Failed to the listeners without any load taking place.
	/// </summary>
	internal void InvokeAfterLoad()
	{
		if (instance._AfterLoad != null)
		{
			instance._AfterLoad(AfterLoadResult.Failed, null);
		}
	}

	/// <summary>
	/// Builds 64 keys, eight levels in each of eight worlds, each mapped to three -1 ranks; for
	/// example, i = 9 gives world 1, level 1.
	/// </summary>
	static Dictionary<string, object> DefaultStars() {
		Dictionary<string, object> stars = new Dictionary<string, object>();
		int worldNum = 0;
		int levelNum = 0;
		for (int i = 0; i < 64; i++)
		{
			stars.Add(WorldManager.starKeyGen(levelNum, worldNum), new int[] {-1, -1, -1});
			levelNum++;
			if (levelNum >= 8)
			{
				levelNum = 0;
				worldNum++;
			}
		}
		return stars;
	}
	/// <summary>
	/// Each guard lets its default save run once per instance, so a record still missing fields
	/// after that is read with fallbacks rather than saved again.
	/// </summary>
	bool oneTimeDefaultSave = false;
	bool oneTimeDefaultSaveStar = false;
	
	 DatabaseReference reference;
	Dictionary<string, int[]> starData;

	public static Dictionary<string, int[]> StarData {
		get {
			return instance.starData;
		}
	}
 
	/// <summary>
	/// Static, so shared by all instances and set from the async continuations.
	/// </summary>
	public static bool signedIN = false;
	public static bool isLoading = false;

    
    public static void DoLoad()
    {
        instance.LoadData();
    }
	 FirebaseAuth auth;
	 FirebaseUser user;
 

    /// <summary>
    /// Reads users/{uid}. On success it fills userLevel and starData and then calls _AfterLoad with
    /// Success. user must already be set, which GetUser does after sign-in.
    /// </summary>
    void LoadData()
    {
	   isLoading = true;
            try
            {

			FirebaseDatabase.DefaultInstance
			  .GetReference("users/" + user.UserId)
			  .GetValueAsync()
			  .ContinueWith(task =>
			  {
			     
				  if (task.IsFaulted)
				  {
						isLoading = false;
					  Debug.Log("Error loading");
					  if (instance._AfterLoad != null)
						{
							instance._AfterLoad(AfterLoadResult.Failed, null);
						}
					  ErrorMessageInstance.ShowErrorMessage("LOADING FAILED");
				  }
				  else if (task.IsCompleted)
				  {
					DataSnapshot snapshot = task.Result;
					  if (userLevel == null)
					  {
						  userLevel = new SavedLevel(0,0);
					  
					}
						  Debug.Log(snapshot.ToString());
					  // World or level missing: the first time, default values are written and
					  // DefaultSave runs LoadData again.
					  if ((!snapshot.Child("world").Exists || !snapshot.Child("level").Exists) || !snapshot.Exists)
					  {
					   
						  if (!this.oneTimeDefaultSave)
						  {
								userLevel = new SavedLevel(0,0);
								DefaultSave(instance.worldManager.worldProgress, instance.worldManager.levelProgress, LoadData);
							  return;
						  }
					  }

					  // Flowers missing: the same once-only default save, with isStar set so the
					  // star guard is raised.
					  if ((!snapshot.Child("flowers").Exists) || !snapshot.Exists)
					  {

						  if (!this.oneTimeDefaultSaveStar)
						  {
							  userLevel = new SavedLevel(0, 0);
							  DefaultSave(instance.worldManager.worldProgress, instance.worldManager.levelProgress, 
								  LoadData, true);
							  return;
						  }
					  }



					  

					  // int.Parse throws on non-integer text. A world or level still missing after the
					  // default save keeps the last known one.
					  string loadedWorld = (snapshot.Child("world").Value ?? userLevel.world).ToString();
					  string loadedLevel = (snapshot.Child("level").Value ?? userLevel.level).ToString();
					  userLevel.level = int.Parse(loadedLevel);
					  userLevel.world = int.Parse(loadedWorld);

					  starData = new Dictionary<string, int[]>();

					  // Reads all 64 world/level entries, and the ranks of each become a starData
					  // entry under its star key.
					  for (int w = 0; w < 8; w++)
					  {
						  for (int l = 0; l < 8; l++)
						  {
							 
							  var starstring = snapshot.Child("flowers").Child("world" + w).Child("level" + l).GetRawJsonValue();
							  SavedLevelFlowers saveFlow = JsonUtility.FromJson<SavedLevelFlowers>(starstring);
							  saveFlow.RetrieveStar(ref starData, l, w);
						  }
					  }

					hasLoadedUserData = true;
					isLoading = false;
					if (instance._AfterLoad != null)
					{
						instance._AfterLoad(AfterLoadResult.Success, starData);
					}
				}
				  else
				  {
					isLoading = false;
					if (instance._AfterLoad != null)
					{
						instance._AfterLoad(AfterLoadResult.Failed, null);
					}
				}
			  });
		}
		catch (Exception e)
		{
			ErrorMessageInstance.ShowErrorMessage("LOADING FAILED");
			Debug.LogError(e.ToString());
		}
		finally
		{
			// Runs once the read has started, not when it finishes.
			isLoading = false;
		}
	}
	
	/// <summary>
	/// The save action handed to WorldManager; it runs Save_Level as a coroutine.
	/// </summary>
	void SaveLevel(int w, int l, Dictionary<string, int[]> allStars, bool saveAll)
	{
		StartCoroutine(Save_Level(w, l, allStars, saveAll));
	}

	 /// <summary>
	 /// Writes world w and level l, then 64 flower entries whose ranks come from collectedStars,
	 /// and calls ToCall without waiting for the writes. The finally always raises
	 /// oneTimeDefaultSave, so LoadData takes its world/level branch at most once per instance.
	 /// </summary>
	 void DefaultSave(int w, int l, Action ToCall, bool isStar = false)
	{
		

			try
			{
				Debug.Log("Defaut Save");
				userLevel = new SavedLevel(w, l);
				// If the world write fails, the matching guard is still raised, so the default
				// save is not retried.
				reference.Child("users").Child(user.UserId).Child("world").SetValueAsync(w).ContinueWith(task =>
				{
					if (task.IsFaulted)
					{
						Debug.LogError(task.Exception.ToString());
						if (!isStar)
							oneTimeDefaultSave = true;
						else
							oneTimeDefaultSaveStar = true;
						ErrorMessageInstance.ShowErrorMessage("SAVING FAILED");

					}
					else
					if (task.IsCompleted && !isStar)
					{
						oneTimeDefaultSave = true;
					}
				});
				reference.Child("users").Child(user.UserId).Child("level").SetValueAsync(l);
				DatabaseReference flowersRef = reference.Child("users").Child(user.UserId).Child("flowers");
				for (int w1 = 0; w1 < 8; w1++)
				{
					for (int l1 = 0; l1 < 8; l1++)
					{
						SavedLevelFlowers saveFlow = new SavedLevelFlowers(new int[]{ -1,-1,-1});
						saveFlow.SetLevelStats(l1, w1);
						string saveStar = JsonUtility.ToJson(saveFlow );

						flowersRef.Child("world" + w1).Child("level" + l1)
						.SetRawJsonValueAsync(saveStar).ContinueWith(task =>
						{
							if (task.IsFaulted) Debug.LogError(task.Exception.ToString());
						});

					}


				}
				Debug.Log("Defaut Save");

				if (isStar)
					oneTimeDefaultSaveStar = true;

				ToCall();
			}
			catch (Exception e)
			{
				ErrorMessageInstance.ShowErrorMessage("SAVING FAILED");
				Debug.LogError(e.ToString());
			}
			finally
			{
				oneTimeDefaultSave = true;
			}
	}


	/// <summary>
	/// Progress is stored only when (w, l) is at or beyond userLevel: world 2 level 0 replaces
	/// world 1 level 7, but world 1 level 3 does not replace world 1 level 5. With saveAll set,
	/// ranks are then written for every level, otherwise only for (w, l); allStars must hold each
	/// key that is written.
	/// </summary>
	IEnumerator Save_Level(int w, int l, Dictionary<string, int[]> allStars, bool saveAll)
    {

        {
			try
			{
				bool saveLevel = false;
				if (w > userLevel.world)
				{
					saveLevel = true;
				}
				else if (w == userLevel.world && l >= userLevel.level)
				{
					saveLevel = true;
				}

				if (saveLevel)
				{
					userLevel = new SavedLevel(w, l);
					reference.Child("users").Child(user.UserId).Child("level").SetValueAsync(l);
					reference.Child("users").Child(user.UserId).Child("world").SetValueAsync(w);
				}

				DatabaseReference flowersRef = reference.Child("users").Child(user.UserId).Child("flowers");

				if (saveAll)
				{
					for (int wolrd = 0; wolrd < 8; wolrd++)
					{
						for (int lev = 0; lev < 8; lev++)
						{
							int[] saveflower = allStars[WorldManager.starKeyGen(lev, wolrd)];
							for (int s = 0; s < 3; s++)
							{
							// Each rank is written as its own child 0, 1 or 2 under rank.
							flowersRef.Child("world" +wolrd).Child("level" + lev).Child("rank").Child(""+s).SetValueAsync( saveflower[s]);
							}
						}
					}
				}
				else
				{
					int[] saveflower = allStars[WorldManager.starKeyGen(l, w)];
					for (int s = 0; s < 3; s++)
					{
					flowersRef.Child("world" +w).Child("level" + l).Child("rank").Child(""+s).SetValueAsync( saveflower[s]);
					}
				}
			}
			catch (Exception e)
			{
				ErrorMessageInstance.ShowErrorMessage("SAVING FAILED");
				Debug.LogError(e.ToString());
			}
		}
        // All the work is done before this single yield, so the coroutine ends on its first step.
        yield return null;


    }

    /// <summary>
    /// Sets user from the current Firebase user; only the user id is logged.
    /// </summary>
    void GetUser()
    {
        user = auth.CurrentUser;
        if (user != null)
        {
            string name = user.DisplayName;
            string email = user.Email;
            string uid = user.UserId;
			Debug.Log("user: " + uid);
		}
        else
        {
			Debug.Log("user is null");
		}

    }
}

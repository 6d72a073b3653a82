using System.Collections;
using System.Collections.Generic;
using Renvevo;
using Renvevo.Level;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Spawns the player at the level's start (the player element, 1001) or at the last checkpoint
	/// touched, keeps the checkpoints, and runs death and respawn.
	/// </summary>
	public class PlayerManager : Singleton<PlayerManager>
	{
		/// Instantiated by InitPlayer when no player exists.
		public CharacterBehavior PlayerPrefab;
		/// Seconds between the death and the level reset.
		public float RespawnDelay = 1f;

		const int PlayerStartId = 1001;
		readonly List<CheckPoint> checkpoints = new List<CheckPoint>();
		CheckPoint currentCheckpoint;
		bool dying;

		/// <summary>
		/// Creates the player (or brings the existing one back) at the spawn point and sets
		/// GameManager.Player.
		/// </summary>
		public void InitPlayer()
		{
			dying = false;
			// The input reader must exist before the player can move.
			InputManager input = Singleton<InputManager>.Instance;
			InitCheckpoints();
			Transform spawn = SpawnPoint();
			CharacterBehavior player = GameManager.Player;
			if (player == null)
			{
				if (PlayerPrefab == null)
				{
					Debug.LogError("PlayerManager: no PlayerPrefab to spawn");
					return;
				}
				GameManager.Player = Instantiate(PlayerPrefab, spawn.position, Quaternion.identity);
			}
			else
			{
				player.gameObject.SetActive(true);
				Respawn(player, spawn);
			}
			HealthBar healthBar = Singleton<HealthBar>.FindObjectOfTypeAll<HealthBar>();
			if (healthBar != null)
			{
				healthBar.Initialize();
			}
		}

		/// <summary>
		/// Death: the player dies, then after RespawnDelay the level is reset (MainManager.onDeath)
		/// and the player respawns at the last checkpoint, or at the start.
		/// </summary>
		public IEnumerator KillPlayer()
		{
			CharacterBehavior player = GameManager.Player;
			if (player == null || dying)
			{
				yield break;
			}
			dying = true;
			player.Kill();
			yield return new WaitForSeconds(RespawnDelay);
			if (MainManager.instance != null)
			{
				yield return MainManager.instance.StartCoroutine(MainManager.instance.onDeath());
			}
			else if (LevelManager.RootTemp != null)
			{
				LevelManager.ResetLevel();
			}
			// A reset or a new InitPlayer meanwhile has already brought the player back.
			if (dying && player != null)
			{
				Respawn(player, SpawnPoint());
			}
			dying = false;
		}

		public void ResetCheckpoint()
		{
			currentCheckpoint = null;
		}

		public void SetCurrentCheckpoint(CheckPoint checkpoint)
		{
			currentCheckpoint = checkpoint;
		}

		/// <summary>
		/// Restarts the level in place and brings the player back at the spawn point.
		/// </summary>
		public void SimpleLevelReset()
		{
			dying = false;
			LevelManager.ResetLevel();
			Singleton<PhysicEvents>.Instance.StopGlobalGravityShift();
			LevelManager.levelTime = Time.time;
			InitPlayer();
		}

		/// <summary>
		/// Collects the level's checkpoints and numbers them from left to right.
		/// </summary>
		public void InitCheckpoints()
		{
			checkpoints.Clear();
			checkpoints.AddRange(FindInScenes<CheckPoint>());
			checkpoints.Sort((a, b) => a.transform.position.x.CompareTo(b.transform.position.x));
			for (int i = 0; i < checkpoints.Count; i++)
			{
				checkpoints[i].id = i;
			}
			if (currentCheckpoint != null && !checkpoints.Contains(currentCheckpoint))
			{
				currentCheckpoint = null;
			}
		}

		/// <summary>
		/// Called once the checkpoint with this id has been destroyed.
		/// </summary>
		public void RemoveCheckpoint(int id)
		{
			if (currentCheckpoint == null || currentCheckpoint.id == id)
			{
				currentCheckpoint = null;
			}
			InitCheckpoints();
		}

		Transform SpawnPoint()
		{
			if (currentCheckpoint != null)
			{
				return currentCheckpoint.transform;
			}
			LevelObject start = LevelManager.LevelObjectCur?.Find(o => o.idBrickParent == PlayerStartId);
			LevelObjectInstance instance = start?.Instances?.Find(i => i.obj != null);
			return instance != null ? instance.obj.transform : transform;
		}

		void Respawn(CharacterBehavior player, Transform spawn)
		{
			if (!player.hasIinitialized)
			{
				player.transform.position = spawn.position;
				return;
			}
			// A win switched every collider of the player off.
			if (player.BehaviorState.Win)
			{
				foreach (Collider2D collider in player.GetComponentsInChildren<Collider2D>(true))
				{
					collider.enabled = true;
				}
				player.BehaviorState.Win = false;
			}
			player.RespawnAt(spawn);
			player.OnRespawn();
			// The camera's pivot and the play camera jump to the player, who would otherwise be held at the edge of the old view.
			player.pivotPoint.position = player.transform.position;
			CameraController camera = FindObjectOfType<CameraController>();
			if (camera != null && camera.isActiveAndEnabled)
			{
				camera.Initialize(false, 0f, null);
			}

			// The listeners between the spawn point and the next checkpoint are told.
			float from = currentCheckpoint != null ? spawn.position.x : float.NegativeInfinity;
			float to = float.PositiveInfinity;
			foreach (CheckPoint checkpoint in checkpoints)
			{
				if (checkpoint != null && checkpoint.transform.position.x > from && checkpoint.transform.position.x < to)
				{
					to = checkpoint.transform.position.x;
				}
			}
			foreach (IPlayerRespawnListener listener in FindInScenes<IPlayerRespawnListener>())
			{
				Component component = listener as Component;
				if (component != null && component.transform.position.x >= from && component.transform.position.x < to)
				{
					listener.onPlayerRespawnInThisCheckpoint(currentCheckpoint, player);
				}
			}
		}

		static List<T> FindInScenes<T>()
		{
			List<T> found = new List<T>();
			for (int i = 0; i < SceneManager.sceneCount; i++)
			{
				Scene scene = SceneManager.GetSceneAt(i);
				if (!scene.isLoaded)
				{
					continue;
				}
				foreach (GameObject root in scene.GetRootGameObjects())
				{
					found.AddRange(root.GetComponentsInChildren<T>(true));
				}
			}
			return found;
		}
	}
}

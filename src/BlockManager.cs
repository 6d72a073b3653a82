/*
 * Turns a level object's block program into runnable chains and steps them every frame, with
 * static helpers for prefab expansion and per-brick audio. Enable or InitBlockChains splits
 * BrickInst.blockList into chains, and each chain gets an ExecuteActions that Update advances once
 * per frame. StopExecute clears those chains and resets sounds, movement and animators.
 * ReadBlockInstance walks a transform hierarchy of Block components and flattens it back into a
 * block list. A static list of audio objects keyed by brick id is shared by all instances, and
 * ActivateFeedBack shows the effect chosen by ExecuteActions.fb under the "FB" child.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Renvevo.Api;
using Renvevo.Level;
using Interfaces;
using MoreMountains.CorgiEngine;
using Newtonsoft.Json;
using UnityEngine;

public class BlockManager : MonoBehaviour, IReinitializable
{
	/// <summary>
	/// This is a struct, so a value taken from myAudioSources is a copy: setting its fields does
	/// not change the list entry, though the GameObjects it points to are shared.
	/// </summary>
	public struct BrickAudioSource
	{
		public enum instrumentType
		{
			PIANO,
			GUITAR,
			OTHER
		}

		public int BrickID;

		public GameObject myGameObject_Music;

		public GameObject myGameObject_Sound;

		public instrumentType currentInstrument;
	}

	public delegate void DestroyBlockEvent();

	/// <summary>
	/// Static, so every BlockManager sees the same entries; FindOrCreateBrickAudioSource adds at
	/// most one entry per BrickID.
	/// </summary>
	public static List<BrickAudioSource> myAudioSources = new List<BrickAudioSource>();

	public GameObject next;

	public GameObject nextLocked;

	public LevelObjectInstance BrickInst;

	public List<ExecuteActions> ExAct;

	public List<Animator> animators = new List<Animator>();

	public Material defaultMaterial;

	/// <summary>
	/// Number of chains built by the last InitBlockChains; chain ids run from 0 to NbBlockChains-1.
	/// </summary>
	public int NbBlockChains;

	public bool isFirstCodeOpen = true;

	/// <summary>
	/// The "FB" child found in Enable; ActivateFeedBack does nothing while it is null.
	/// </summary>
	private Transform fbObj;

	public event DestroyBlockEvent OnDestroyBlock;

	/// <summary>
	/// In edit mode ExAct is left empty, so Update runs nothing. InitBlockChains runs before
	/// animators is refreshed, so it enables the animators list as it stood before this call.
	/// </summary>
	public void Enable()
	{
		ExAct = new List<ExecuteActions>();
		if (!MainManager.instance.isInEditMode)
		{
			InitBlockChains();
		}
		fbObj = base.transform.Find("FB");
		animators = new List<Animator>(GetComponentsInChildren<Animator>());
	}

	private void Update()
	{
		if (ExAct != null)
		{
			for (int i = 0; i < ExAct.Count; i++)
			{
				ExAct[i].Execute();
				// Execute may clear ExAct, as StopExecute does, so the count is checked again
				// before the next index is read.
				if (ExAct == null || ExAct.Count == 0)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Expands prefab entries in place. Example: [A, P, B] with P holding [x, y] becomes [A, x, y,
	/// B], and x takes P's BlockNextID and BlockChildID. The loop then continues at x, so prefabs
	/// nested inside a prefab are expanded too. A prefab id with no match is left as it is.
	/// </summary>
	public static void ReplacePrefabsByContent(List<BlockInstance> list)
	{
		for (int i = 0; i < list.Count; i++)
		{
			BlockInstance blockInstance = list[i];
			int blockNextID = blockInstance.BlockNextID;
			int blockChildID = blockInstance.BlockChildID;
			if (blockInstance.isPrefab())
			{
				BlocsPrefabs blocsPrefabs = BlockPrefabsManager.Instance.prefabOfId(blockInstance.prefabID);
				if (blocsPrefabs != null)
				{
					// Copies of the prefab's blocks, with their ids and links, are inserted, so later
					// edits to these list entries do not reach the prefab.
					List<BlockInstance> blockList = JsonConvert.DeserializeObject<List<BlockInstance>>(JsonConvert.SerializeObject(blocsPrefabs.blockList));
					// Inserting before removing puts the first prefab block at index i, which then
					// receives the saved links.
					list.InsertRange(i + 1, blockList);
					list.RemoveAt(i);
					list[i].BlockNextID = blockNextID;
					list[i].BlockChildID = blockChildID;
				}
			}
		}
	}

	/// <summary>
	/// For every level object with a BlockManager, expands its prefabs and sends the updated code
	/// through ApiConnection.ElementUpdateCode.
	/// </summary>
	public static void AllCodePrefabsToContent()
	{
		List<LevelObjectInstance> objectsInLevel = LevelData.GetObjectsInLevel();
		for (int i = 0; i < objectsInLevel.Count; i++)
		{
			BlockManager blockManager = objectsInLevel[i].obj.GetComponent<BlockManager>();
			if (blockManager != null)
			{
				ReplacePrefabsByContent(blockManager.BrickInst.blockList);
				ApiConnection.ElementUpdateCode(objectsInLevel[i], null);
			}
		}
	}

	/// <summary>
	/// Stops the music and the sound source of every registered brick, skipping missing objects or
	/// components.
	/// </summary>
	public static void StopAllSounds()
	{
		foreach (BrickAudioSource myAudioSource in myAudioSources)
		{
			if (myAudioSource.myGameObject_Music != null && myAudioSource.myGameObject_Music.GetComponent<AudioSource>() != null)
			{
				myAudioSource.myGameObject_Music.GetComponent<AudioSource>().Stop();
			}
			if (myAudioSource.myGameObject_Sound != null && myAudioSource.myGameObject_Sound.GetComponent<AudioSource>() != null)
			{
				myAudioSource.myGameObject_Sound.GetComponent<AudioSource>().Stop();
			}
		}
	}

	/// <summary>
	/// Returns the first entry with this id. Otherwise it creates two new scene objects and
	/// registers them, with the instrument set to PIANO. Example: id 7 gives "Music_7", with a
	/// looping source, and "Sound_7", with a non-looping one.
	/// </summary>
	public static BrickAudioSource FindOrCreateBrickAudioSource(int id)
	{
		foreach (BrickAudioSource myAudioSource in myAudioSources)
		{
			if (myAudioSource.BrickID == id)
			{
				return myAudioSource;
			}
		}
		BrickAudioSource item = new BrickAudioSource
		{
			BrickID = id,
			currentInstrument = BrickAudioSource.instrumentType.PIANO
		};
		GameObject musicObject = new GameObject();
		musicObject.name = "Music_" + id;
		musicObject.AddComponent<AudioSource>().loop = true;
		item.myGameObject_Music = musicObject;
		GameObject soundObject = new GameObject();
		soundObject.name = "Sound_" + id;
		soundObject.AddComponent<AudioSource>();
		item.myGameObject_Sound = soundObject;
		myAudioSources.Add(item);
		return item;
	}

	/// <summary>
	/// The list built from from.ExAct only fixes the count. Each slot is then replaced by a new
	/// ExecuteActions bound to this object's components. Loops is a new list of the same items, and
	/// BrickInst is shared with the source.
	/// </summary>
	public void Copy(BlockManager from)
	{
		ExAct = new List<ExecuteActions>(from.ExAct);
		for (int i = 0; i < ExAct.Count; i++)
		{
			ExAct[i] = new ExecuteActions();
			// A copy of the source's blocks, with their ids and links, so the two objects share no
			// BlockInstance.
			ExAct[i].blockList = JsonConvert.DeserializeObject<List<BlockInstance>>(JsonConvert.SerializeObject(from.ExAct[i].blockList));
			ExAct[i].Loops = new List<ExecuteActions.LoopInfo>(from.ExAct[i].Loops);
			ExAct[i].IABehaviour = base.gameObject.GetComponent<IABehaviour>();
			ExAct[i].corgiController = base.gameObject.GetComponent<CorgiController>();
			ExAct[i].blockManager = this;
			ExAct[i].thisObj = base.gameObject;
			ExAct[i].BrickInst = from.ExAct[i].BrickInst;
			ExAct[i].play = true;
		}
	}

	public void getAnimators()
	{
		animators = new List<Animator>(GetComponentsInChildren<Animator>());
	}

	/// <summary>
	/// Starts a new chain at each block where isFirstBlocOfHierarchy is true. Example: [F1, a, b,
	/// F2, c] gives chain 0 = [F1, a, b] and chain 1 = [F2, c], so NbBlockChains is 2. Blocks
	/// before the first head join the first chain. An empty blockList builds no chains.
	/// </summary>
	public void InitBlockChains()
	{
		ExAct = new List<ExecuteActions>();
		List<BlockInstance> list = new List<BlockInstance>();
		int blockChainId = 0;
		for (int i = 0; i < BrickInst.blockList.Count; i++)
		{
			BlockInstance item = BrickInst.blockList[i];
			// The Count check stops an empty chain from being built when the very first block is a
			// head.
			if (item.isFirstBlocOfHierarchy() && list.Count != 0)
			{
				CreateBlockChain(list, ref blockChainId);
				list = new List<BlockInstance>();
			}
			list.Add(item);
		}
		if (list.Count != 0)
		{
			CreateBlockChain(list, ref blockChainId);
		}
		NbBlockChains = blockChainId;
		for (int j = 0; j < animators.Count; j++)
		{
			animators[j].enabled = true;
		}
	}

	/// <summary>
	/// With stopSelfOnly, only this brick's sounds stop and the time speed is kept. Otherwise every
	/// brick's sounds stop and the time speed goes back to 1.
	/// </summary>
	public void StopExecute(bool stopSelfOnly = false)
	{
		IABehaviour iaBehaviour = GetComponent<IABehaviour>();
		if (stopSelfOnly)
		{
			StopSoundsByID(BrickInst.idBrickInstance);
		}
		else
		{
			StopAllSounds();
			if (iaBehaviour != null)
			{
				iaBehaviour.SetTimeSpeed(1f);
			}
		}
		if (iaBehaviour != null)
		{
			iaBehaviour.StopHang();
			iaBehaviour.StopMove();
			iaBehaviour.StopRotate();
		}
		ShieldBehavior shield = GetComponent<ShieldBehavior>();
		if (shield != null)
		{
			shield.StopEffect();
		}
		for (int i = 0; i < animators.Count; i++)
		{
			// Rebind returns each animator to its default pose before it is disabled;
			// InitBlockChains enables them again.
			animators[i].Rebind();
			animators[i].enabled = false;
		}
		if (ExAct != null)
		{
			// ExAct is emptied, not set to null, so Update's loop sees Count == 0 and stops.
			ExAct.Clear();
		}
		else
		{
			ExAct = new List<ExecuteActions>();
		}
	}

	/// <summary>
	/// Stops only the first entry with this id. Both GameObjects of that entry are expected to
	/// exist.
	/// </summary>
	public void StopSoundsByID(int id)
	{
		foreach (BrickAudioSource myAudioSource in myAudioSources)
		{
			if (myAudioSource.BrickID == id)
			{
				if (myAudioSource.myGameObject_Music.GetComponent<AudioSource>() != null)
				{
					myAudioSource.myGameObject_Music.GetComponent<AudioSource>().Stop();
				}
				if (myAudioSource.myGameObject_Sound.GetComponent<AudioSource>() != null)
				{
					myAudioSource.myGameObject_Sound.GetComponent<AudioSource>().Stop();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Each child of slot starts a sequence that is followed through
	/// block.Next.transform.GetChild(0). Function, control and custom blocks replace idparent with
	/// their own id, and that value carries on to the following blocks and sequences. Nested calls
	/// append to the same list.
	/// </summary>
	public void ReadBlockInstance(Transform slot, int idparent = -1, List<BlockInstance> blocks = null, bool isFirst = false, bool isFromLockedBlock = false)
	{
		List<BlockInstance> list = ((blocks == null) ? BrickInst.blockList : blocks);
		foreach (Transform item in slot)
		{
			bool hasNext = true;
			Transform trans = item;
			Block block = trans.GetComponent<Block>();
			// At the top level with isFirst set, only function and control blocks start a
			// sequence; others are skipped.
			if (isFirst && block.type != Block.BlockType.tFonction && block.type != Block.BlockType.tControle)
			{
				continue;
			}
			while (hasNext)
			{
				hasNext = false;
				block = trans.GetComponent<Block>();
				if (block == null)
				{
					// A transform without a Block ends the whole call, including the codeString
					// update below.
					return;
				}
				BlockInstance blockInstance = block.toBlockInstance(idparent, isFromLockedBlock);
				list.Add(blockInstance);
				if (block.type == Block.BlockType.tFonction || block.type == Block.BlockType.tControle || block.type == Block.BlockType.tCustom)
				{
					idparent = blockInstance.idBlockInstance;
				}
				// Argument blocks are appended right after their owner, before its child blocks.
				CheckArgsForAllSlots(blockInstance, block, list);
				if (block.hasChildBlock())
				{
					ReadBlockInstance(block.Child.transform, idparent, list);
				}
				if (block.hasNextBlock())
				{
					hasNext = true;
					trans = block.Next.transform.GetChild(0);
				}
			}
		}
		// Marks whether BrickInst.blockList is empty ("0") or not ("1"), even when another list
		// was filled.
		BrickInst.codeString = ((BrickInst.blockList.Count == 0) ? "0" : "1");
	}

	/// <summary>
	/// Effects are created once under their placeholder and reused. Index into FeedBacks: RunAway
	/// 0, Reflect 1, Teleport 2, Eject 3, PlaySound 4, See 5. Most layers are sorted one step above
	/// the object's sprite.
	/// </summary>
	public void ActivateFeedBack(int angle)
	{
		if (!(fbObj == null))
		{
			if (!fbObj.gameObject.activeSelf)
			{
				fbObj.gameObject.SetActive(true);
			}
			int baseSortingOrder = 0;
			// Uses the sprite on ColliderGFX, else the one on its first child; ColliderGFX must
			// exist.
			if (base.transform.Find("ColliderGFX").GetComponent<SpriteRenderer>())
			{
				baseSortingOrder = base.transform.Find("ColliderGFX").GetComponent<SpriteRenderer>().sortingOrder;
			}
			else if (base.transform.Find("ColliderGFX").GetChild(0).GetComponent<SpriteRenderer>())
			{
				baseSortingOrder = base.transform.Find("ColliderGFX").GetChild(0).GetComponent<SpriteRenderer>().sortingOrder;
			}
			if (ExecuteActions.fb == ExecuteActions.feedBack.RunAway)
			{
				GameObject runAwayFx;
				if (fbObj.Find("PlaceFBRunAway").childCount == 0)
				{
					runAwayFx = UnityEngine.Object.Instantiate(MainManager.instance.FeedBacks[0], fbObj.Find("PlaceFBRunAway"));
					runAwayFx.transform.localScale = Vector3.one;
				}
				else
				{
					runAwayFx = fbObj.Find("PlaceFBRunAway").GetChild(0).gameObject;
				}
				for (int i = 0; i < runAwayFx.transform.childCount; i++)
				{
					runAwayFx.transform.GetChild(i).GetComponent<FeedBackPosition>().mainObject = base.gameObject;
					runAwayFx.transform.GetChild(i).GetComponent<ParticleSystemRenderer>().sortingOrder = baseSortingOrder + 1;
					runAwayFx.transform.GetChild(i).GetComponent<ParticleSystem>().Play();
				}
			}
			else if (ExecuteActions.fb == ExecuteActions.feedBack.Reflect)
			{
				GameObject mirrorFx;
				if (fbObj.Find("PlaceFBMirror").childCount == 0)
				{
					mirrorFx = UnityEngine.Object.Instantiate(MainManager.instance.FeedBacks[1], fbObj.Find("PlaceFBMirror"));
					mirrorFx.transform.localScale = Vector3.one;
				}
				else
				{
					mirrorFx = fbObj.Find("PlaceFBMirror").GetChild(0).gameObject;
				}
				// The mirror layers are drawn around the sprite: the outer two sit at baseSortingOrder-1,
				// behind it, and the inner two at baseSortingOrder+1, in front of it.
				mirrorFx.transform.GetComponent<ParticleSystemRenderer>().sortingOrder = baseSortingOrder - 1;
				mirrorFx.transform.GetChild(0).GetComponent<ParticleSystemRenderer>().sortingOrder = baseSortingOrder - 1;
				mirrorFx.transform.GetChild(0).GetChild(0).GetComponent<ParticleSystemRenderer>().sortingOrder = baseSortingOrder + 1;
				mirrorFx.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<ParticleSystemRenderer>().sortingOrder = baseSortingOrder + 1;
				mirrorFx.transform.GetComponent<ParticleSystem>().Play();
				mirrorFx.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
				mirrorFx.transform.GetChild(0).GetChild(0).GetComponent<ParticleSystem>().Play();
				mirrorFx.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<ParticleSystem>().Play();
			}
			else if (ExecuteActions.fb == ExecuteActions.feedBack.Eject)
			{
				GameObject ejectFx;
				if (fbObj.Find("PlaceFBEject").childCount == 0)
				{
					ejectFx = UnityEngine.Object.Instantiate(MainManager.instance.FeedBacks[3], fbObj.Find("PlaceFBEject"));
					// The rotation is set only when the effect is created; a reused effect keeps
					// its first angle, while the emitted particle uses the current one.
					ejectFx.transform.localEulerAngles = new Vector3(0f, 0f, angle);
					ejectFx.transform.localScale = Vector3.one;
				}
				else
				{
					ejectFx = fbObj.Find("PlaceFBEject").GetChild(0).gameObject;
				}
				StartCoroutine(launchEjectParticle(ejectFx, angle));
				ejectFx.transform.Find("Circle").GetComponent<ParticleSystemRenderer>().sortingOrder = baseSortingOrder + 1;
				ejectFx.transform.Find("Particle").GetComponent<ParticleSystemRenderer>().sortingOrder = baseSortingOrder + 1;
				ejectFx.transform.Find("Circle").GetComponent<ParticleSystem>().Play();
				ejectFx.transform.Find("Particle").GetComponent<ParticleSystem>().Play();
			}
			else if (ExecuteActions.fb == ExecuteActions.feedBack.Teleport)
			{
				GameObject teleportFx;
				if (fbObj.Find("PlaceFBTeleport").childCount == 0)
				{
					teleportFx = UnityEngine.Object.Instantiate(MainManager.instance.FeedBacks[2], fbObj.Find("PlaceFBTeleport"));
					teleportFx.transform.localScale = Vector3.one;
				}
				else
				{
					teleportFx = fbObj.Find("PlaceFBTeleport").GetChild(0).gameObject;
				}
				for (int j = 0; j < teleportFx.transform.childCount; j++)
				{
					teleportFx.transform.GetChild(j).GetComponent<ParticleSystemRenderer>().sortingOrder = baseSortingOrder + 1;
					teleportFx.transform.GetChild(j).GetComponent<ParticleSystem>().Play();
				}
			}
			else if (ExecuteActions.fb == ExecuteActions.feedBack.PlaySound)
			{
				// Unlike the other effects, this placeholder may be missing, in which case nothing
				// is shown.
				if (!(fbObj.Find("PlaceFBPlaySound") == null))
				{
					GameObject playSoundFx;
					if (fbObj.Find("PlaceFBPlaySound").childCount == 0)
					{
						playSoundFx = UnityEngine.Object.Instantiate(MainManager.instance.FeedBacks[4], fbObj.Find("PlaceFBPlaySound"));
						playSoundFx.transform.localScale = Vector3.one;
					}
					else
					{
						playSoundFx = fbObj.Find("PlaceFBPlaySound").GetChild(0).gameObject;
					}
					playSoundFx.transform.Find("Notes").GetComponent<ParticleSystemRenderer>().sortingOrder = baseSortingOrder + 1;
					playSoundFx.transform.Find("Notes").GetComponent<ParticleSystem>().Play();
				}
			}
			else if (ExecuteActions.fb == ExecuteActions.feedBack.See)
			{
				GameObject seeFx;
				if (fbObj.Find("PlaceFBSee").childCount == 0)
				{
					seeFx = UnityEngine.Object.Instantiate(MainManager.instance.FeedBacks[5], fbObj.Find("PlaceFBSee"));
					seeFx.transform.localScale = Vector3.one;
				}
				else
				{
					seeFx = fbObj.Find("PlaceFBSee").GetChild(0).gameObject;
				}
				seeFx.GetComponent<Animation>().Play();
				seeFx.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = baseSortingOrder + 1;
				seeFx.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = baseSortingOrder + 2;
				seeFx.transform.Find("Aura").GetComponent<ParticleSystemRenderer>().sortingOrder = baseSortingOrder + 1;
				seeFx.transform.Find("Aura").GetComponent<ParticleSystem>().Play();
			}
			else if (ExecuteActions.fb == ExecuteActions.feedBack.Desactivated)
			{
				// Swaps in the glow material and stops the animator, on ColliderGFX or on its
				// first child.
				Transform colliderGfx = base.transform.Find("ColliderGFX");
				if (colliderGfx.GetComponent<SpriteRenderer>() != null)
				{
					colliderGfx.GetComponent<SpriteRenderer>().material = Resources.Load<Material>("Material/Glow_01B");
				}
				else
				{
					colliderGfx.transform.GetChild(0).GetComponentInChildren<SpriteRenderer>().material = Resources.Load<Material>("Material/Glow_01B");
				}
				if (colliderGfx.GetComponent<Animator>() != null)
				{
					colliderGfx.GetComponent<Animator>().enabled = false;
				}
				else
				{
					colliderGfx.transform.GetChild(0).GetComponent<Animator>().enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Destroys the effect under each placeholder, so the next ActivateFeedBack builds a fresh one.
	/// </summary>
	public void desactiveAllFeedBacks()
	{
		Transform feedbackRoot = base.transform.Find("FB");
		if (feedbackRoot != null)
		{
			for (int i = 0; i < feedbackRoot.childCount; i++)
			{
				if (feedbackRoot.GetChild(i).childCount > 0)
				{
					UnityEngine.Object.Destroy(feedbackRoot.GetChild(i).GetChild(0).gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Calls the subscribers of OnDestroyBlock, or does nothing when there are none.
	/// </summary>
	public void TriggerOnDestroyCallback()
	{
		if (this.OnDestroyBlock != null)
		{
			this.OnDestroyBlock();
		}
	}

	private void CreateBlockChain(List<BlockInstance> blocks, ref int blockChainId)
	{
		ExecuteActions executeActions = new ExecuteActions
		{
			play = true
		};
		// The id is passed before the increment, so chains are numbered 0, 1, 2 in list order.
		executeActions.Init(blocks, BrickInst, base.gameObject, blockChainId);
		blockChainId++;
		ExAct.Add(executeActions);
	}

	/// <summary>
	/// Reads the block in each flagged slot. SlotIntEmpty's id goes to argVal and SlotIntFull's to
	/// argValTwo. Blocks in the bool slots are appended to the list, but their ids are not stored
	/// on the model.
	/// </summary>
	private void CheckArgsForAllSlots(BlockInstance blockModel, Block block, List<BlockInstance> blocks)
	{
		if (blockModel.argValB)
		{
			BlockInstance blockInstance = CheckArgs(blockModel.idBlockInstance, block.SlotIntEmpty, blocks);
			if (blockInstance != null)
			{
				blockModel.argVal = blockInstance.idBlockInstance;
			}
		}
		if (blockModel.argValTwoB)
		{
			BlockInstance blockInstance2 = CheckArgs(blockModel.idBlockInstance, block.SlotIntFull, blocks);
			if (blockInstance2 != null)
			{
				blockModel.argValTwo = blockInstance2.idBlockInstance;
			}
		}
		if (blockModel.argBoolB)
		{
			CheckArgs(blockModel.idBlockInstance, block.SlotBool, blocks);
		}
		if (blockModel.argBoolTwoB)
		{
			CheckArgs(blockModel.idBlockInstance, block.SlotBoolTwo, blocks);
		}
	}

	/// <summary>
	/// Reads only the first child of the slot, then recurses into that block's own argument slots.
	/// </summary>
	private BlockInstance CheckArgs(int idParent, GameObject slot, List<BlockInstance> list)
	{
		if (slot == null || slot.transform.childCount == 0)
		{
			return null;
		}
		Block block = slot.transform.GetChild(0).GetComponent<Block>();
		if (block == null)
		{
			return null;
		}
		BlockInstance blockInstance = block.toBlockInstance(idParent);
		list.Add(blockInstance);
		CheckArgsForAllSlots(blockInstance, block, list);
		return blockInstance;
	}

	/// <summary>
	/// Emits one rotated "Circle" particle of size 2 by 0.5, then another after half a second.
	/// Unity's == reports destroyed objects as null, so the second emit is skipped if either object
	/// was destroyed during the wait.
	/// </summary>
	private IEnumerator launchEjectParticle(GameObject particle, int angle)
	{
		ParticleSystem.EmitParams emit = default(ParticleSystem.EmitParams);
		emit.rotation = -angle;
		emit.startSize3D = new Vector3(2f, 0.5f, 0f);
		particle.transform.Find("Circle").GetComponent<ParticleSystem>().Emit(emit, 1);
		yield return new WaitForSeconds(0.5f);
		if (base.gameObject != null && particle != null)
		{
			particle.transform.Find("Circle").GetComponent<ParticleSystem>().Emit(emit, 1);
		}
		yield return true;
	}
}

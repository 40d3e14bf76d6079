/*
 * Holds the scene's block grid and creates block objects from prefab templates, either from saved
 * DBDataUBlock records or at a given map position. The grid is indexed by column and by negated
 * world Y, with one more row than MapController.MAP_HEIGTH. GetBlockController bounds-checks
 * reads, but SetBlockController does not. FixSaveOnDig completes a dig in progress at once: it
 * resolves the dug block's contents, deletes and saves the neighbouring blocks, then runs the
 * dog's end-of-dig steps. GetBlocks gathers filtered non-empty blocks in a rectangle.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class Map : Singleton<Map>
{
	public Action beforeSave;
	/// <summary>
	/// Имя файла карты
	/// </summary>
	public const string FILE = "Map.bin";
	/// <summary>
	/// Шаблон пустого блока
	/// </summary>
	public EmptyBlockController Empty;
	/// <summary>
	/// Шаблон пустого блока (при заполнении)
	/// </summary>
	public EmptyBlockController EmptyFull;
	/// <summary>
	/// Шаблон полного блока
	/// </summary>
	public FilledBlockController Filled;
	/// <summary>
	/// Шаблон полного блока (при заполнении)
	/// </summary>
	public FilledBlockController FilledFull;
	/// <summary>
	/// Шаблон верхнего блока
	/// </summary>
	public TopBlockController Top;

	/// <summary>
	/// Карта расположения блоков на сцене
	/// </summary>
	private BlockController[,] blockMap = new BlockController[MapController.MAP_WIDTH, MapController.MAP_HEIGTH + 1];

	[Space(10)]

	public List<Sprite> borderSprites;

	public Map() {
		// Publishes this object as the singleton as soon as it is constructed.
		Instance = this;
	}

	/// <summary>
	/// Returns the live array, so writes through it bypass SetBlockController and change the map
	/// directly.
	/// </summary>
	[Obsolete("ОЧЕ ОПАСНО!")]
	public BlockController[,] GetBlockMap() {
		return blockMap;
	}

	/// <summary>
	/// Replaces the grid with an empty width by height+1 array, dropping all stored controllers.
	/// GetBlockController and CheckAllBlocksNeighbours still bound by MapController's constants.
	/// </summary>
	public void SetSize(int width, int height) {
		blockMap = new BlockController[width, height + 1];
	}

	/// <summary>
	/// Загружает данные если они существуют
	/// </summary>
	public bool LoadIfPossible() {
		// Only reports whether the database holds any DBDataUBlock records; no blocks are created
		// here.
		var dbController = DBController.Instance;

		if (!dbController.GetObjectsAny<DBDataUBlock>()) {
			return false;
		}

		return true;
	}

	private void CheckAllBlocksNeighbours() {
		// Covers rows 0 to MAP_HEIGTH-1, leaving out the extra row, and expects each of those
		// cells to hold a controller.
		for (var i = 0; i < MapController.MAP_WIDTH; i++) {
			for (var j = 0; j < MapController.MAP_HEIGTH; j++) {
				GetBlockController(i, j).CheckNeighbours();
			}
		}
	}

	public void FixSaveOnDig()
	{
		DogBehaviour dog = DogBehaviour.instance;
		try
		{
			// Does nothing unless the dog exists and is in the Dig state; otherwise the dig is
			// completed immediately instead of waiting for its coroutine.
			if(dog != null && dog.state == MovementState.Dig)
			{
				// Stopping the dog's coroutines ends the running dig, so the steps below complete
				// it in one go.
				dog.StopAllCoroutines();

				// The dig-cell achievement counts only if the dug block is still active.
				if(dog._digObject != null && dog._digObject.gameObject.activeSelf)
				{
					AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.DIG_CELL, 1);
				}

				dog._digObject.gameObject.SetActive(false);

				BoxBehaviour bhvr = null;
				// The dug block may hold a box, an item or nothing; a box is woken, and an item is
				// resolved by its kind below.
				if(dog._digObject.ContainObject != null)
				{
					bhvr = dog._digObject.ContainObject.GetComponent<BoxBehaviour>();

					if(bhvr != null)
					{
						bhvr.WakeUp();
					}

					ItemBehaviour ib = dog._digObject.ContainObject.GetComponent<ItemBehaviour>();
					// Items flagged setItemLayerWhenDig vanish, leave the block and count toward
					// DIG_ITEM. Other items go through the cases below, and more than one case can
					// apply to the same item.
					if(ib != null && ib.setItemLayerWhenDig)
					{
						ib.Disappear();

						ib.SetIsContainedFalse(true, false);

						AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.DIG_ITEM, 1);
					}
					else if(ib != null)
					{
						if(ib.isPortalItem)
						{
							// A portal part goes straight to the portal and is removed from the
							// item list before its object is destroyed.
							PortalController.instance.CollectPart(ib);
							ItemsController.Instance.Items.Remove(ib);
							Destroy(ib.gameObject);
						}

						if(ib.state == ItemBehaviour.ItemState.Underground)
						{
							ib.Disappear();

							ib.SetIsContainedFalse(true, false);
						}

						if(ib is KeyBehaviour)
						{
							ib.SetIsContainedFalse(true, false);
							ib.state = ItemBehaviour.ItemState.Free;
						}

						if(ib.state == ItemBehaviour.ItemState.Disappeared)
						{
							ib.state = ItemBehaviour.ItemState.Free;

							ib.SetIsContainedFalse(true, false);
						}
					}
				}
				
				// Block coordinates are column x and the absolute Y, so a dig object at (3, -7)
				// deletes around cell (3, 7).
				MapController.Instance.DeleteAndSaveNeightBlocks((int)dog._digObject.Position.x, (int)Mathf.Abs(dog._digObject.Position.y), 1, dog._digObject.Element);
				dog._digObject.Destroy();
				
				dog.AutoMove_DigOpacityForceFill();
				dog.AutoMove_MovePartCheck();
				dog.AutoMove_ItemInDigCheck();
				
				// The block stored under Direction.Undefined in the dog's neighbour table gets its
				// hole sprite refreshed when it is a top door.
				var upperBlock = DogBehaviour.instance._neighbourBlock[Direction.Undefined].BC;
				if (upperBlock != null && upperBlock.IsTopDoor)
				{
					(upperBlock as TopBlockController).UpdateHoleSprite();
				}

                dog.ForceSleepONDigEnd();
			}
		}
		catch (Exception exception)
		{
			// Failures are logged by message and then rethrown to the caller.
			Debug.LogError(exception.Message);
			throw exception;
		}
	}

	public void SetBlockController(int i, int j, BlockController bc) {
		// No bounds check here, so an index outside the grid raises IndexOutOfRangeException.
		blockMap[i, j] = bc;
	}

	public BlockController GetBlockController(int i, int j) {
		// Valid rows are 0 to MAP_HEIGTH inclusive, matching the extra grid row, and valid columns
		// are 0 to MAP_WIDTH-1. Anything else returns null instead of throwing.
		if (j < 0 || j > MapController.MAP_HEIGTH) {
			return null;
		}

		if (i < 0 || i >= MapController.MAP_WIDTH) {
			return null;
		}

		return blockMap[i, j];
	}



	public T Init<T>(DBDataUBlock block) where T : BlockController {
		// Builds a block from a saved record: it picks the template matching T, parents it under
		// MapController's hierarchy root and loads its state from the record. The block is not
		// placed in the grid, and any other T returns null.
		if (block == null) {
			throw new NullReferenceException("Block is null");
		}

		GameObject go = null;
		BlockController bcontr = null;
		if (typeof(T) == typeof(EmptyBlockController)) {
			go = Instantiate(Empty.gameObject);
			bcontr = go.GetComponent<EmptyBlockController>();
		} else if (typeof(T) == typeof(FilledBlockController)) {
			go = Instantiate(Filled.gameObject);
			bcontr = go.GetComponent<FilledBlockController>();
		} else if (typeof(T) == typeof(TopBlockController)) {
			go = Instantiate(Top.gameObject);
			bcontr = go.GetComponent<TopBlockController>();
		}

		if (go != null) go.transform.parent = MapController.Instance.ParentInHierarchy.transform;

		if (bcontr != null)
		{
			bcontr.LoadFromXElement(block);
		}

		return (T)(object)bcontr;
	}

	public T Init<T>(Vector2 position, Quaternion? q = null) where T : BlockController {
		BlockController ctrl = null;
		// With a rotation, the copy is spawned at that position; without one, it spawns with the
		// template's own transform.
		bool isInRotate = q != null;

		if (typeof(T) == typeof(EmptyBlockController)) {
			GameObject go = isInRotate
				? Instantiate(Empty.gameObject, (Vector3)position, q.Value)
				: Instantiate(Empty.gameObject);
			ctrl = go.GetComponent<EmptyBlockController>();
		} else if (typeof(T) == typeof(FilledBlockController)) {
			GameObject go = isInRotate
				? Instantiate(Filled.gameObject, (Vector3)position, q.Value)
				: Instantiate(Filled.gameObject);
			ctrl = go.GetComponent<FilledBlockController>();
		} else if (typeof(T) == typeof(TopBlockController)) {
			GameObject go = isInRotate
				? Instantiate(Top.gameObject, (Vector3)position, q.Value)
				: Instantiate(Top.gameObject);
			ctrl = go.GetComponent<TopBlockController>();
		}

		if (ctrl != null) {
			ctrl.CreateElement();
			ctrl.SetPosition(position);
			// Registers the block at column x and row -y, truncated to int, so position (4, -10)
			// lands in blockMap[4, 10]. Unlike the record overload, the new object is not
			// reparented.
			SetBlockController((int)position.x, (int)-position.y, ctrl);
		}

		return (T)(object)ctrl;
	}

	public IList<FilledBlockController> GetBlocks(int startX, int endX, int startY, int endY,
		ICollection<int> excludeY, Func<BlockController, bool> otherFilter) {
		// Columns run from startX up to endX exclusive, and world Y runs from startY down to endY
		// inclusive, so startY -2 with endY -5 scans grid rows 2 to 5. Room for 4680 entries is
		// reserved up front.
		var result = new List<FilledBlockController>(4680);
		var tMap = blockMap;
		for (var i = startX; i < endX; i++) {
			for (var j = startY; j >= endY; j--) {
				// Rows at or beyond MAP_HEIGTH, including the extra grid row, are skipped.
				// excludeY holds world Y values, not row indexes.
				if (-j >= MapController.MAP_HEIGTH) continue;
				if (excludeY.Contains(j)) continue;

				BlockController c = null;
				try {
					c = tMap[i, -j];
				} catch (Exception) {
					throw;
				}
				// Every scanned cell must hold a controller; empty blocks and blocks failing
				// otherFilter are dropped.
				if (c.IsEmpty) continue;
				if (otherFilter(c) != true) continue;

				result.Add(c as FilledBlockController);
			}
		}
		return result;
	}

	public EmptyBlockController.RandomSprites GetRandomBorderSprites() {
		// Picks four independent indexes into borderSprites, one per side, each from 0 to Count-1.
		return new EmptyBlockController.RandomSprites {
			top = UnityEngine.Random.Range(0, borderSprites.Count),
			left = UnityEngine.Random.Range(0, borderSprites.Count),
			right = UnityEngine.Random.Range(0, borderSprites.Count),
			bottom = UnityEngine.Random.Range(0, borderSprites.Count)
		};
	}

}

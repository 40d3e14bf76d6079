/*
 * Window that lists collection shelves. Init sorts the collections by indexInWindow and gives them
 * to the shelves in order. Open may first show a comic, depending on completion and PlayerPrefs
 * keys, and then calls Show. ContinueShow scrolls to the first shelf whose completed button is
 * visible and has LightController reveal the window, ending in FinishShow. Hide is guarded by
 * isClosing and ends in FinishHide through LightController. OnDisable clears isClosing and stops
 * the window music. OnCollectionUpdate lights a newly collected item and rechecks its shelf.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Linq;

public class CollectionsWindow : AbstractWindow<CollectionsWindow> {
    public Animation animator;
    public CollectionsShelf[] shelfs;
    public CollectionWindowMusic music;
    public ScrollRect ScrollRect;
    public OnGroundCharacterController character;
    bool isClosing;
    public CanvasScaler scaler;
    public VerticalLayoutGroup group;
    public Transform maskTransform;
    public RectTransform screenRect;


    public CollectionsWindow() {
        // Registers the instance when the object is constructed, before Awake.
        Singleton<CollectionsWindow>.Instance = this;
    }

    public void Init() {
        List<Collection> collections = Singleton<CollectionController>.Instance.GetCollections().Keys.ToList();

        collections.Sort((Collection collection, Collection collection1) => { return collection.indexInWindow.CompareTo(collection1.indexInWindow); });

        // shelfs needs at least as many entries as there are collections.
        for (int i = 0; i < collections.Count; i++) {

            shelfs[i].Init(collections[i]);
        }
    }

    protected override void OnForceClose() {
        if (Singleton<CollectionController>.Instance.awardWindow.gameObject.activeInHierarchy) {
            Singleton<CollectionController>.Instance.awardWindow.ForceQuit();
        }
        base.OnForceClose();
    }

    public void OnCollectionUpdate(string guid, bool quest, bool fromLoad = false) {
        bool haveCollectionsCompleted = Singleton<CollectionController>.Instance.HaveCollectionsCompleted();
        // guid must belong to one of CollectionController.Items; otherwise item is null and the
        // shelf lookup below fails.
        AchivementItemBehaviour item = Singleton<CollectionController>.Instance.Items.FirstOrDefault((behaviour) => behaviour.ItemGUIDString.Equals(guid));

        CollectionShelfItem shelfItem = shelfs.FirstOrDefault((shelf) => shelf.collection == item.AchievmentGroup).items.FirstOrDefault((shelfItem1) => shelfItem1.item == item);
        shelfItem.SetActive(true);
        
        shelfs.FirstOrDefault((shelf) => shelf.collection == item.AchievmentGroup).CheckCompleted(quest);
    }

    public void FinishShow() {
        gameObject.SetActive(true);
        // 0 makes the canvas scaler match width while the window is shown; FinishHide sets it back
        // to 1, which matches height.
        scaler.matchWidthOrHeight = 0;
    }

    public void Close() {
        Hide();
        animator.Play("Out");
        
    }

    public void Open() {
        // The first branch wins: comic 1 plays when any collection is complete and "comics_2" is
        // unset. All branches start the window music and call Show.
        if (Singleton<CollectionController>.Instance.HaveCollectionsCompleted() && !PlayerPrefs.HasKey("comics_2")) {
            ComicsController.instance.ShowComics(1);
            music.SetWindowOpened(true);
            Show();
        }
        else if (Singleton<CollectionController>.Instance.HaveAllCollectionsCompleted() && !PlayerPrefs.HasKey("comics_4")) {
            ComicsController.instance.ShowComics(3);
            music.SetWindowOpened(true);
            Show();
        }
        else {
            music.SetWindowOpened(true);
            Show();
        }
    }

    public override void OnDisable() {
        base.OnDisable();
        isClosing = false;
        music.SetWindowOpened(false);
    }

    public override void Hide() {
        // Repeated Hide calls are ignored until OnDisable resets isClosing.
        if (isClosing) {
            return;
        }
        isClosing = true;
        SoundsController.instance.PlaySoundUI(AudioTypes.CLICK);
        Singleton<LightController>.Instance.HideCollectionWindow(() => { FinishHide(); });
    }

    public void FinishHide() {
        gameObject.SetActive(false);
        scaler.matchWidthOrHeight = 1;
        OnHide();
    }

    protected override void ContinueShow() {
        CollectionsShelf shelf = GetCompletedShelf();
        CenterOnChild(shelf == null ? null : shelf.GetComponent<RectTransform>());
        Singleton<LightController>.Instance.ShowCollectionWindow(() => { FinishShow(); });
    }

    private CollectionsShelf GetCompletedShelf() {
        CollectionsShelf shelf = null;
        for (int i = 0; i < shelfs.Length; i++) {
            if (shelfs[i].completedButton != null && shelfs[i].completedButton.gameObject.activeSelf) {
                shelf = shelfs[i];
                break;
            }
        }
        return shelf;
    }

    /// <summary>
    /// The formula reduces to posY minus half the screen height, clamped to the range 0 to h minus
    /// the screen height. With h 2000, screen 800 and the shelf at y -900, the offset is 500. A
    /// shelf at -100 gives -300, clamped to 0. Without a shelf, the list scrolls to the top.
    /// </summary>
    void CenterOnChild(RectTransform obj) {
        if (obj == null) {
            ScrollRect.verticalNormalizedPosition = 1;
            return;
        }
        float h = group.GetComponent<RectTransform>().sizeDelta.y;
        float posY = -obj.anchoredPosition.y;
        float result = h - posY;
        Vector2 halfActiveRect = new Vector2(0, (h / 2) + ((h / 2) - result) - screenRect.sizeDelta.y + (screenRect.sizeDelta.y / 2));
        if (halfActiveRect.y < 0) {
            halfActiveRect.y = 0;
        }
        if (halfActiveRect.y > h - screenRect.sizeDelta.y) {
            halfActiveRect.y = h - screenRect.sizeDelta.y;
        }
        group.GetComponent<RectTransform>().anchoredPosition = halfActiveRect;

    }

    public void SetLoadedShelfs() {
        for (int i = 0; i < shelfs.Length; i++) {
            shelfs[i].UpdateState();
        }
    }
}

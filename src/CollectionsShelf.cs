/*
 * One shelf per collection in the collections window. Init fills the title texts with localization
 * keys, initialises each picture from CollectionController's items, and calls CheckCompleted.
 * CheckCompleted keeps any stored state other than NotCompleted; otherwise it recomputes
 * completion from the collected items. SetState shows the matching title object and can save the
 * state. In Completed it detaches the button's first child into completedButton, which AwardAnim
 * pulses while nameButton spins. Update plays a scroll sound when the shelf's world y changes
 * sign.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Linq;
using SmartLocalization;
using SmartLocalization.Editor;

public class CollectionsShelf : MonoBehaviour {
    public GameObject nameCompleted;
    public GameObject nameNotCompleted;
    public GameObject nameButton;
    public Text nameCompletedText;
    public Text nameNotCompletedText;
    public CollectionShelfItem[] items;
    public Collection collection;
    public Transform completedButton;
    bool wasSounded = false;
    float lastPos = 0;

    void Awake() {
        for (int i = 0; i < items.Count(); i++) {
            RectTransform image = items[i].transform.GetChild(0).GetComponent<RectTransform>();
            // Child 0 of every picture is sized to 80 by 80.
            image.sizeDelta = new Vector2(80, 80);
        }
    }

    public void TakeAward() {
        StopAllCoroutines();
        SoundsController.instance.PlaySoundUI(AudioTypes.CLICK);
        CollectionController.Instance.awardWindow.InitAndShow(collection, this);
      
    }


    public void Init(Collection collection) {
        nameCompletedText.text = LanguageManager.Instance.GetTextValue(collection.Name);
        nameCompletedText.gameObject.AddComponent<LocalizedText>().SetKey(collection.Name);

        nameNotCompletedText.text = LanguageManager.Instance.GetTextValue(collection.Name);
        nameNotCompletedText.gameObject.AddComponent<LocalizedText>().SetKey(collection.Name);

     
        this.collection = collection;

        CollectionController cc = CollectionController.Instance;
        List<AchivementItemBehaviour> items = CollectionController.Instance.GetCollectionItems(collection);
        int index = 0;
        // The controller's items fill this.items in order, so they must not outnumber that array
        // or the index runs past its end.
        foreach (AchivementItemBehaviour item in items) {
            bool value = cc.IsItemCollected(item.ItemGUIDString);
            this.items[index].Init(item);
            this.items[index].SetActive(value);
            index++;
        }
        CheckCompleted(false);
    }
    public void CheckCompleted(bool withQuestCheck) {
        CollectionController cc = CollectionController.Instance;
        
        // The dictionary indexer needs an entry for this collection's GUID; a missing key throws.
        ShelfStates storedState = cc.ShelfStateses[this.collection.GetGuid().ItemGUIDString];
        if (storedState != ShelfStates.NotCompleted) {
            // Completed and Awarded are restored without saving again.
            SetState(storedState, false);
            return;
        }
        bool isCompleted = true;
        for (int i = 0; i < items.Length; i++) {
            if (!cc.IsItemCollected(items[i].item.ItemGUIDString)) {
                isCompleted = false;
                break;
            }
        }

        if (isCompleted) {
            SetState(ShelfStates.Completed, true);
        }
        else {
            SetState(ShelfStates.NotCompleted, true);
        }
    }

    void OnEnable() {
        if (nameButton.activeInHierarchy) {
            // AwardAnim is started only when the button is shown, because it reads completedButton
            // every frame.
            StartCoroutine(AwardAnim());
        }
    }

    public void SetState(ShelfStates state, bool saveData = true) {
        if (saveData) {
            CollectionController.Instance.SetShelftState(collection.GetGuid().ItemGUIDString, state);
        }
        switch (state) {
            case ShelfStates.NotCompleted:
                nameNotCompleted.SetActive(true);
                nameCompleted.SetActive(false);
                nameButton.SetActive(false);
                break;
            case ShelfStates.Completed:
                nameNotCompleted.SetActive(false);
                nameCompleted.SetActive(false);
                nameButton.SetActive(true);
                try {
                    // After the first Completed call the child has been moved out, so GetChild
                    // throws. The catch then keeps the completedButton found earlier.
                    completedButton = nameButton.transform.GetChild(0);
                }
                catch (Exception) {

                }
                completedButton.SetParent(nameButton.transform.parent);
                CollectionController.Instance.CheckAndEnableStickerIfItNeed();
                break;
            case ShelfStates.Awarded:
                nameNotCompleted.SetActive(false);
                nameCompleted.SetActive(true);
                nameButton.SetActive(false);
                if (completedButton != null) {
                    completedButton.gameObject.SetActive(false);
                }
                CollectionController.Instance.CheckAndEnableStickerIfItNeed();
                break;
        }
    }

    /// <summary>
    /// Each frame adds 1 degree of z rotation to nameButton and changes completedButton's scale by
    /// 0.005. Starting at 1.0, it takes 20 frames to reach 1.1, where the direction flips; it flips
    /// again at 0.9.
    /// </summary>
    IEnumerator AwardAnim() {
        bool plus = true;
        while (true) {
            Vector3 rotation = nameButton.transform.localRotation.eulerAngles;
            rotation.z += 1;
            nameButton.transform.localRotation = Quaternion.Euler(rotation);
            Vector3 scale = completedButton.localScale;
            if (plus) {
                if (completedButton.localScale.x < 1.1f) {
                    scale.x += 0.005f;
                    scale.y += 0.005f;
                }
                else {
                    plus = false;
                }
            }
            else {
                if (completedButton.localScale.x > 0.9f) {
                    scale.x -= 0.005f;
                    scale.y -= 0.005f;
                }
                else {
                    plus = true;
                }
            }
            completedButton.localScale = scale;
            yield return 0;
        }
    }

    void Update() {
        float pos = transform.position.y;

        // The sound plays once when y changes sign between two frames. Any frame without a
        // crossing re-arms it, and lastPos starts at 0, so the first frame is silent.
        if ((lastPos > 0 && pos < 0) || (lastPos < 0 && pos > 0)) {

            if (!wasSounded) {
                SoundsController.instance.PlaySound(AudioTypes.SCROLL, false);
                wasSounded = true;
            }
        }
        else {
            wasSounded = false;
        }
        lastPos = pos;
    }

    public void UpdateState() {
        // Reloads the controller's state for this collection without saving it back.
        SetState(CollectionController.Instance.GetCollectionState(this.collection), false);
    }
}

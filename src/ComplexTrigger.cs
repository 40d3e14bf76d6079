/*
 * Groups Animator-driven triggers under integer keys so a whole group can be shown or hidden with
 * one static call. Each instance joins the shared static map in Awake and leaves its set in
 * OnDestroy, both times by its current Group value. ShowGroup and HideGroup fire the Animator
 * trigger named by ShowHideStrings[0] or [1] on every member of the group.
 */
using System;

using System.Collections.Generic;

using UnityEngine;


    public class ComplexTrigger : MonoBehaviour
    {
        /// <summary>
        /// Static, so the groups outlive any scene. A trigger leaves its group when destroyed.
        /// </summary>
        private static SortedDictionary<int, HashSet<ComplexTrigger>> TriggerGroups = new SortedDictionary<int, HashSet<ComplexTrigger>>();
    
        private bool isShown;
        /// <summary>
        /// Must not change between Awake and OnDestroy, or removal searches the wrong set and the
        /// old entry stays in the map.
        /// </summary>
        public int Group;
        public Animator Animator;
        public string[] ShowHideStrings;


        public bool IsShown
        {
            get {
                return isShown;
            }
            set {
                isShown = value;
            }
        }

        void Awake()
        {
            // Registration comes before the check, so a trigger is already in its group when the
            // check below throws.
            Add();

            if (ShowHideStrings == null || ShowHideStrings.Length < 2)
            {
                throw new System.Exception("ShowHideStrings is incorrect!");
            }
        }

        void Add()
        {
            // Joins its group, whose set is made under the key when the group has none yet.
            HashSet<ComplexTrigger> hs;
            if (!TriggerGroups.TryGetValue(Group, out hs) || hs == null)
            {
                hs = new HashSet<ComplexTrigger>();
                TriggerGroups[Group] = hs;
            }
            hs.Add(this);
        }

        void OnDestroy()
        {
            HashSet<ComplexTrigger> hs;
            // A missing group or a trigger not in the set leaves the map unchanged.
            if (TriggerGroups.TryGetValue(Group, out hs) && hs != null)
                hs.Remove(this);
        }

        void Show()
        {
            Animator.SetTrigger(ShowHideStrings[0]);
        }

        void Hide()
        {
            Animator.SetTrigger(ShowHideStrings[1]);
        }

        public static void ShowGroup(int gr)
        {
            // An unknown group is a no-op; a group whose members were all destroyed keeps an empty
            // set under its key.
            if(TriggerGroups.ContainsKey(gr))
            {
                foreach(var item in TriggerGroups[gr])
                {
                    item.Show();
                } 
            }
        }

        public static void HideGroup(int gr)
        {
            if(TriggerGroups.ContainsKey(gr))
            {
                foreach(var item in TriggerGroups[gr])
                {
                    item.Hide();
                } 
            }
        }

        public void OnTriggerEnter2D(Collider2D other)
        {
            if(CheckCollider(other))
                return;
        }

        public void OnTriggerExit2D(Collider2D other)
        {

            if(CheckCollider(other))
                return;
        }

        private bool CheckCollider(Collider2D coll)
        {
            //checking player controller
            return coll.GetComponent<PlayerController>() != null;
        }
    }

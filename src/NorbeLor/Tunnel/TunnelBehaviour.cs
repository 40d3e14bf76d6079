/*
 * A tunnel gate. While the player stands in its playerChecker trigger, it shows the shared
 * TunnelsController progress bar above itself, and when the bar completes it asks the controller
 * to move the player through. Entering subscribes to the dog's state changes and the sleep
 * controller's wake-up, and exiting removes both and clears the bar's action. isOut marks the gate
 * the player has just arrived at, so that arrival shows no bar. Save writes the gate's type and
 * position to DBController as a gate record.
 */
using System;
using UnityEngine;
using NorbeLor.Tunnel;

namespace NorbeLor.Tunnel 
{
    public class TunnelBehaviour : ExEvent.EventBehaviour, IGuidObject
    {
        private DBDataTunnel _data;

        public TriggerHelper playerChecker;
        private bool _inTrigger;
        public bool isOut;
        private bool _isOpen;
        public TunnelType _tunnelType;
        private ProgressBarController _progressBar;
        private GuidForObject guidForObject;
        /// <summary>
        /// Setting data also copies the record's tunnelType into _tunnelType.
        /// </summary>
        public DBDataTunnel data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
                SetType(_data.tunnelType);
            }
        }

        /// <summary>
        /// Looked up once with GetComponent, then cached.
        /// </summary>
        public GuidForObject GuidForObject
        {
            get
            {
                if (guidForObject == null)
                    guidForObject = GetComponent<GuidForObject>();
                return guidForObject;
            }
        }

        public Guid ItemGUID
        {
            get
            {
                return GuidForObject.ItemGUID;
            }
        }

        public string ItemGUIDString
        {
            get
            {
                return GuidForObject.ItemGUIDString;
            }
        }

        public TunnelType tunnelType
        {
            get
            {
                return _tunnelType;
            }
        }

        void Start()
        {

        }
        void OnEnable()
        {
            // The handlers are assigned, not added, so they replace any already set on
            // playerChecker.
            playerChecker.OnEnter = PlayerCheckerEnter;
            playerChecker.OnExit = PlayerCheckerExit;
        }

        public void SetType(TunnelType _tunnelType)
        {
            this._tunnelType = _tunnelType;
        }

        private void PlayerCheckerEnter(Collider2D coll)
        {
            var player = coll.GetComponent<PlayerController>();
            if (player != null)
            {
                PlayerEnter();
            }
        }

        private void PlayerCheckerExit(Collider2D coll)
        {
            var player = coll.GetComponent<PlayerController>();
            if (player != null)
            {
                PlayerExit();
            }
        }

        /// <summary>
        /// Every gate uses the single bar held by TunnelsController. On first access the bar is
        /// cached and moved 0.8 units above this gate, and the getter then calls itself to return
        /// the cached value.
        /// </summary>
        public ProgressBarController progressBar
        {
            get
            {
                if (_progressBar != null)
                    return _progressBar;
                var gm = TunnelsController.Instance.progressBar.gameObject;
                _progressBar = TunnelsController.Instance.progressBar;
                var pos = transform.position;
                pos.y += 0.8f;
                gm.transform.position = pos;
                return progressBar;
            }
        }

        private void PlayerEnter()
        {
            // The gate the player was just sent to has isOut set, so arriving there shows no bar;
            // sleeping also blocks the bar.
            if (isOut || SleepController.Instance.IsSleeping) return;

            var pos = transform.position;
            pos.y += 0.8f;
            progressBar.gameObject.transform.position = pos;
            progressBar.SetProgressBarActive(true);

            progressBar.SetProgressBarValue(0, -1);
            // onAction is assigned, not added, so a completed bar calls only the gate that set it
            // last.
            progressBar.onAction = OnProgressComplited;
            DogBehaviour.instance.OnStateChange += DogBehaviourOnOnStateChange;

            SleepController.Instance.OnWakeUp += SleepControllerOnOnWakeUp;
            _inTrigger = true;

        }

        private void PlayerExit()
        {
            // Leaving clears isOut, so the gate the player arrived at works normally on the next
            // entry; the bar's completion action is also dropped.
            isOut = false;
            progressBar.onAction = null;
            DogBehaviour.instance.OnStateChange -= DogBehaviourOnOnStateChange;
            SleepController.Instance.OnWakeUp -= SleepControllerOnOnWakeUp;
            _inTrigger = false;
        }

        private void OnProgressComplited()
        {
            // Ignores a completion that arrives after the player has left.
            if (!_inTrigger)
                return;
            TunnelsController.Instance.EnterGate(this);
        }

        private void SleepControllerOnOnWakeUp()
        {
            if (!_inTrigger)
                return;

            // On wake-up the bar is shown again only if the player is still inside and the dog is
            // on the ground.
            if (SleepController.Instance.IsSleeping || DogBehaviour.instance.state != MovementState.ground)
            {
                return;
            }
            progressBar.SetProgressBarActive(true);
            progressBar.SetProgressBarValue(0f, -1f);
        }

        private void DogBehaviourOnOnStateChange(MovementState movementState)
        {
            // Leaving the ground hides the bar; landing while inside and awake shows it again from
            // zero.
            if (movementState != MovementState.ground && progressBar.gameObject.activeInHierarchy)
            {
                progressBar.SetProgressBarActive(false);
            }
            if (movementState == MovementState.ground && !progressBar.gameObject.activeInHierarchy && !SleepController.Instance.IsSleeping)
            {
                if (!_inTrigger)
                    return;

                progressBar.SetProgressBarActive(true);
                progressBar.SetProgressBarValue(0f, -1f);
            }
        }

        public void Save()
        {
            // A gate placed in the scene has no record yet, so it gets one of class gate with its
            // current type; the record is made once and reused by later saves.
            if (_data == null)
            {
                _data = new DBDataTunnel();
                _data.tunnelType = tunnelType;
                _data.tunnelClass = DBDataTunnel.TunnelClass.gate;
            }
            _data.positionX = transform.position.x;
            _data.positionY = transform.position.y;

            DBController.Instance.AddObject<DBDataTunnel>(_data);
        }

        public void SetOpen(bool isOpen)
        {
            _isOpen = isOpen;
        }

        /// <summary>
        /// Opens the gate only when the bought type matches its own; SetOpen only stores the flag.
        /// </summary>
        public void ByeOpenGate(TunnelType byeTunnelType)
        {
            if (byeTunnelType == _tunnelType)
                SetOpen(true);
        }
    }
}

/*
 * Keeps the list of tunnel gates, the tunnel types already bought and the single progress bar the
 * gates share. When a gate's bar completes, EnterGate either charges the price to buy that type
 * or, if the type is owned, finds the other gate of the same type and moves the player there
 * between the collection window's hide and show. Save writes one manager record holding the bought
 * types as a semicolon list, then has each gate save itself. Load rebuilds the gates from the
 * saved records and marks each one open or closed by whether its type was bought.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace NorbeLor.Tunnel
{
    public class TunnelsController : Singleton<TunnelsController>
    {
        private DBDataTunnel _data;
        List<TunnelBehaviour> _gateList = new List<TunnelBehaviour>();
        public List<TunnelType> byedType = new List<TunnelType>();

        public ProgressBarController progressBar;

        public GameObject prefab;
        public int price;

        void Start()
        {
            
        }

        protected override void Awake()
        {
            base.Awake();
            // Sets the instance again after the base Awake.
            Instance = this;
        }
        public void AddGate(TunnelBehaviour gate)
        {
            _gateList.Add(gate);
        }
        public void EnterGate(TunnelBehaviour gateEnter)
        {
            // A type not bought yet goes to the buy branch.
            if (!byedType.Exists(x=>x == gateEnter.tunnelType))
            {
                ShowGuiBye(gateEnter);
                return;
            }
            // The exit is the first other gate of the same type in list order.
            var gateExit = _gateList.Find(x => x != gateEnter && x.tunnelType == gateEnter.tunnelType);
            if (gateExit == null)
            {
                // A bought type with no partner gate throws here.
                throw new NullReferenceException("Не найден выход из таннеля");
            }
            // The exit gate is flagged isOut before the move, so arriving in its trigger does not
            // start its bar.
            gateExit.isOut = true;
            // The player is moved inside the hide callback, so the jump happens while the window
            // is hidden; the window is then shown again.
            LightController.Instance.HideCollectionWindow(() =>
            {
                PlayerController.Instance.gameObject.transform.position = gateExit.transform.position;
                LightController.Instance.ShowCollectionWindow(null);
            });
        }

        void ShowGuiBye(TunnelBehaviour sourceTunnel)
        {
            ByeItem(sourceTunnel.tunnelType);
        }

        private void ByeItem(TunnelType byeTunnelType)
        {
            // Without enough money nothing happens; on purchase the type is added and everything
            // is saved at once.
            if (!MoneyController.Instance.CanBuy(price))
                return;
            MoneyController.Instance.Buy(price);
            byedType.Add(byeTunnelType);
            Save();
        }

        public void Save()
        {
            if (_data == null)
            {
                _data = new DBDataTunnel();
                _data.tunnelClass = DBDataTunnel.TunnelClass.manager;
            }
            // Types are stored as their integer values joined by semicolons: types 2, 0 and 5
            // become "2;0;5", and an empty list gives an empty string.
            string byedTypeS = string.Empty;
            for (int i = 0; i < byedType.Count; i++)
            {
                if(i !=0)
                    byedTypeS += ";";
                byedTypeS += (int)byedType[i];
            }
            _data.byedTypes = byedTypeS;
            DBController.Instance.AddObject<DBDataTunnel>(_data);
            _gateList.ForEach(x=>x.Save());
        }

        public void Load()
        {
            // The saved gates take the place of the scene's.
            _gateList.ForEach(x => Destroy(x.gameObject));
            _gateList.Clear();
            foreach (var data in DBController.Instance.GetObjects<DBDataTunnel>())
            {
                switch (data.tunnelClass)
                {
                    case DBDataTunnel.TunnelClass.manager:
                        _data = data;
                        byedType.Clear();
                        // An empty string loads as no types; each part is parsed with int.Parse
                        // and cast back to TunnelType.
                        var savedTypes = string.IsNullOrEmpty(data.byedTypes) ? new string[0] : data.byedTypes.Split(';');
                        for (int i= 0;i < savedTypes.Length; i++)
                        {
                            byedType.Add((TunnelType)int.Parse(savedTypes[i]));
                        }
                        // A manager record updates only the controller; a record of any other
                        // class spawns a gate at the saved position.
                        continue;
                    default:
                        var go = Spawn(data.positionX, data.positionY);
                        // The data setter also sets the gate's type from the record.
                        go.GetComponent<TunnelBehaviour>().data = data;
                        AddGate(go.GetComponent<TunnelBehaviour>());
                        break;

                }
            }
            // Open state is set only here, from the bought list, after all records have been read.
            _gateList.ForEach(x => x.SetOpen(byedType.Exists(y=>y == x.tunnelType)));
        }

        public GameObject Spawn(float posX, float posY)
        {
            return Spawn(new Vector2(posX, posY));
        }

        public GameObject Spawn(Vector2 pos)
        {
            // Spawned gates are parented to the controller and activated.
            var instance = GameObject.Instantiate(prefab);
            instance.transform.SetParent(this.transform);
            instance.transform.position = pos;
            instance.SetActive(true);

            return instance;
        }
    }
}

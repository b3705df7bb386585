/*
 * Keeps an object placed in a secret room from losing health until the player enters that room. On
 * awake it finds the room containing the controller and looks it up in the current level layout.
 * If that room is flagged secret, it disables life loss and subscribes to room-entry events.
 * Entering the room unsubscribes the handler and restores life loss. OnDestroy unsubscribes only
 * when that restore has not happened.
 */
using Magic.RoomEditor;
using MDSPlatform;
using Sirenix.OdinInspector;
using UnityEngine;

    public class SecretRoomGPESecurity : MagicBehavior, IOnAwake
    {
        public ClassicHealthManager healthManager;
        RoomData MyRoom { get; set; }
        bool IsSecretRoom { get; set; }

        public void OnAwake()
        {
            MyRoom = RoomHandler.GetRoomFromPosition(controller.transform.position);
            if (MyRoom != null)
            {
                SetIsSecretRoom();

                if(IsSecretRoom)
                {
                    healthManager.CanLooseLife = false;
                    DALevelManager.singleton.onEnterRoom += OnEnterRoom;
                }
            }
        }
        void SetIsSecretRoom()
        {
            // Returns early when the layout is missing or the room's graph index falls outside the
            // room list. IsSecretRoom then stays false and the object is not protected.
            if (DALevelManager.singleton == null || DALevelManager.singleton.currentLevelLayout == null || DALevelManager.singleton.currentLevelLayout.rooms == null || DALevelManager.singleton.currentLevelLayout.rooms.Count <= MyRoom.runtimeIndexInGraph)
                return;
            
            IsSecretRoom = DALevelManager.singleton.currentLevelLayout.rooms[MyRoom.runtimeIndexInGraph].isSecret;
        }

        void OnDestroy()
        {
            // If CanLooseLife is still false, OnEnterRoom has not yet removed the handler, so it
            // is removed here instead.
            if (IsSecretRoom && !healthManager.CanLooseLife)
            {
                DALevelManager.singleton.onEnterRoom -= OnEnterRoom;
            }
        }

        public void OnEnterRoom(RoomData room)
        {
            // The check compares by reference against the room resolved at awake.
            if (room == MyRoom && room != null)
            {
                DALevelManager.singleton.onEnterRoom -= OnEnterRoom;
                healthManager.CanLooseLife = true;
            }
                
        }

        protected override void LinkAllDependencies()
        {
            if (healthManager == null)
            {
                // When no manager is assigned, the first ClassicHealthManager found anywhere under
                // the controller's root object is used.
                healthManager = controller.transform.root.GetComponentInChildren<ClassicHealthManager>();
            }
        }
    }

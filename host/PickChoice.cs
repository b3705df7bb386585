using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Host
{
    /// <summary>
    /// A choice of two pickables lying side by side, each taken by interacting: a soul to carry to
    /// the elevator, which pays once carried there and is lost at the first hit taken on the way,
    /// or a bag of money. Taking one, the other goes.
    /// </summary>
    public static class PickChoice
    {
        public const string MoneyKey = "ChoiceMoney";
        public const string CarriedSoulKey = "CarriedSoul";
        public const int MoneyValue = 15;
        public const int CarriedSoulValue = 40;
        public const float Spacing = 1.7f;

        public static PickableChooserGPE Chooser(Transform room, Vector3 position)
        {
            GameObject root = new GameObject("PickableChooser");
            root.SetActive(false);
            root.transform.SetParent(room, false);
            root.transform.position = position;
            root.AddComponent<MagicCustomController>();
            PickableChooserGPE chooser = root.AddComponent<PickableChooserGPE>();
            chooser.data = ScriptableObject.CreateInstance<PickableChooserGPEData>();
            chooser.data.pickableType = PickableChooserGPEData.EPickableType.LIST;
            chooser.data.possiblesPicakablesList.Add(Pickable(CarriedSoulKey, CarriedSoul()));
            chooser.data.possiblesPicakablesList.Add(Pickable(MoneyKey, Gain(MoneyValue)));
            for (int i = 0; i < chooser.data.possiblesPicakablesList.Count; i++)
            {
                // A place of its own in the scene: a pickable links the parts found under its root.
                Transform place = new GameObject("ChoicePosition" + i).transform;
                place.position = position + new Vector3(i * Spacing, 0f, 0f);
                chooser.possiblesPickablePositions.Add(place);
            }
            root.SetActive(true);
            return chooser;
        }

        /// <summary>The soul carried: won at the elevator, lost to a hit.</summary>
        private static AddTemporaryItemGameAction CarriedSoul()
        {
            TemporaryItemData item = ScriptableObject.CreateInstance<TemporaryItemData>();
            item.name = CarriedSoulKey;
            item.winBehavior = TemporaryItemData.EWinBehavior.ELEVATOR_INTERACT;
            item.loseBehavior = TemporaryItemData.ELoseBehavior.ON_HIT;
            item.onCarryItemSuccessfully.Add(Gain(CarriedSoulValue));
            AddTemporaryItemGameAction add = ScriptableObject.CreateInstance<AddTemporaryItemGameAction>();
            add.target = AddTemporaryItemGameAction.ETarget.PLAYER;
            add.temporaryItem = item;
            return add;
        }

        /// <summary>Gives that much of the main currency.</summary>
        public static ChangeCollectibleAction Gain(int value)
        {
            ChangeCollectibleAction gain = ScriptableObject.CreateInstance<ChangeCollectibleAction>();
            gain.collectibleType = CollectibleType.GOLD;
            gain.value = value;
            return gain;
        }

        /// <summary>A pooled pickable taken by interacting near it, registered under its address.</summary>
        public static MagicAsset Pickable(string key, GameAction onPick)
        {
            if (ResourceLoader.Load(new MagicAsset(key)) == null)
            {
                GameObject root = new GameObject(key);
                root.SetActive(false);
                BoxCollider2D body = root.AddComponent<BoxCollider2D>();
                body.size = new Vector2(0.4f, 0.4f);
                // Walked through.
                body.isTrigger = true;
                root.AddComponent<MagicCustomController>().controllerType = "Pickable";
                GameObject zone = new GameObject("InputListener");
                zone.transform.SetParent(root.transform, false);
                BasicPickableBehavior pickable = root.AddComponent<BasicPickableBehavior>();
                pickable.listenerTrigger = zone.AddComponent<InputListener>();
                pickable.listenerTrigger.inputType = DA_InputType.Interact;
                pickable.gravityHandler = root.AddComponent<GenericGravityHandler>();
                pickable.movement = root.AddComponent<GroundControllerMovement>();
                pickable.movement.allData.SetDefaultData(ScriptableObject.CreateInstance<ControllerMovementData>());
                pickable.groundCheck = root.AddComponent<GroundCheck>();
                pickable.ejectionManager = root.AddComponent<EjectionManager>();
                pickable.animationController = EconomyExtras.Animation(root);
                pickable.basicData = ScriptableObject.CreateInstance<BasicPickableData>();
                pickable.basicData.name = key;
                pickable.basicData.pickUpType = PickableObjectData.EPickUpType.INTERACTABLE;
                pickable.basicData.hasUI = false;
                pickable.basicData.onPickActions.Add(onPick);
                Object.DontDestroyOnLoad(root);
                Addressables.Register(key, root);
            }
            return new MagicAsset(key);
        }
    }
}

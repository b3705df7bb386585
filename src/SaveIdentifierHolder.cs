using System;
using UnityEngine;

/// <summary>
/// Names a level object for the level save, so the state of its ILevelSaved components is given
/// back to the same object when the level is built again.
/// </summary>
public class SaveIdentifierHolder : MonoBehaviour
{
    /// <summary>
    /// The state of one level object. Subclasses turn their asset references into IDs in
    /// OnBeforeSave and back in OnAfterLoad.
    /// </summary>
    [Serializable]
    public class GPESaveData : ISaveCallbackReceiver
    {
        public virtual void OnBeforeSave()
        {
        }

        public virtual void OnAfterLoad()
        {
        }
    }

    public string identifier;

    /// <summary>
    /// Without a set identifier, the object's path in its scene, which is the same each time the
    /// level is built the same way.
    /// </summary>
    public string Identifier
    {
        get
        {
            if (!string.IsNullOrEmpty(identifier))
                return identifier;

            string path = name;
            for (Transform parent = transform.parent; parent != null; parent = parent.parent)
                path = parent.name + "/" + path;
            return gameObject.scene.name + ":" + path;
        }
    }
}

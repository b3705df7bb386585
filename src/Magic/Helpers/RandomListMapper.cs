using System.Collections.Generic;

namespace Magic.Helpers
{
    /// <summary>
    /// Holds every random list, to set up their run state at start.
    /// </summary>
    public class RandomListMapper : SingletonScriptableObject<RandomListMapper>
    {
        public List<RandomList> allRandomLists = new List<RandomList>();

        public void Awake()
        {
            foreach (RandomList list in allRandomLists)
            {
                if (list != null)
                    list.Init(true);
            }
        }
    }
}

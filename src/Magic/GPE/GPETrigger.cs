namespace Magic.GPE
{
    /// <summary>
    /// A level element that watches a zone or a state and sends its link event when its
    /// condition is met.
    /// </summary>
    public class GPETrigger : MagicBehavior, IOnAwake
    {
        public virtual void OnAwake()
        {
        }
    }
}

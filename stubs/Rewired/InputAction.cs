// Stand-in for Rewired: an input action of the input setup, known by id and by name.
namespace Rewired
{
    public class InputAction
    {
        public int id { get; }
        public string name { get; }
        public string descriptiveName { get; }
        public string categoryName { get; }
        public InputActionType type { get; internal set; } = InputActionType.Button;

        public InputAction(int id, string name, string descriptiveName, string categoryName)
        {
            this.id = id;
            this.name = name;
            this.descriptiveName = descriptiveName;
            this.categoryName = categoryName;
        }
    }
}

using UnityEngine;

/// <summary>
/// Turns every listed object on or off when the action runs. A null entry in Objects would throw.
/// </summary>
public class ActivePlayerFXOnCharge : GameAction
{
    public enum Todo
    {
        Activate,
        Desactivate
    }

    public Todo ToDo;
    public GameObject[] Objects;

    public override void Action(MonoBehaviour actionCaller)
    {
        foreach(GameObject obj in Objects)
        {
            if(ToDo == Todo.Activate)
            {
                obj.SetActive(true);
            }
            else if (ToDo == Todo.Desactivate)
            {
                obj.SetActive(false);
            }
        }        
    }
}

using System.Collections.Generic;

/// <summary>
/// Every dialog the game can hold an instance of.
/// </summary>
public class DialogDataList : GameData
{
    public List<DialogData> all = new List<DialogData>();
}

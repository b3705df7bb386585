using System;
using System.Collections.Generic;
using UnityEngine;

namespace Magic.UI
{
    public class InputVisual : SingletonMagic<InputVisual>
    {
    }
}

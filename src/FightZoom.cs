using System;
using System.Collections.Generic;
using UnityEngine;

public class FightZoom : SingletonMagic<FightZoom>
{
}

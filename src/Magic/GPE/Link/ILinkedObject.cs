using System;
using System.Collections.Generic;
using UnityEngine;

namespace Magic.GPE.Link
{
    public interface ILinkedObject
    {
    }
}

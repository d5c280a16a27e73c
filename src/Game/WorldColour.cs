using System;
using UnityEngine;

namespace Assets.Scripts.Game
{
    /// <summary>
    /// One colour scheme of the world: the mountain lines and the ground. GameManager keeps a list
    /// of them and moves through it.
    /// </summary>
    [Serializable]
    public class WorldColour
    {
        public Color landscapeColour;
        public Color groundColour;
    }
}

/*
 * Groups a renderer with its material array and a color array, with no logic of its own.
 */
using UnityEngine;

namespace DFTGames.Tools
{
    public class ShaderData	
    {
	    public ShaderData () {
	    }

        public Renderer renderer { get; set; }

        public Material[] materials { get; set;}

        public Color[] color { get; set;}
    }
}

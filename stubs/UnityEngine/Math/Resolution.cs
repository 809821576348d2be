// Stand-in for the Unity engine (UnityEngine): the Resolution display mode. Own code written from the game's callers.
namespace UnityEngine
{
    /// <summary>A display mode: size in pixels and refresh rate in Hz.</summary>
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }
}

/*
 * Defers a subclass's Init until a mod session begins. Init<T> creates an instance and subscribes
 * it to ModLoader.OnSessionBegin; every time that event fires, the instance's Init runs.
 */
using Blizzard.ModLoading;
using System;

namespace Blizzard.Assemblies.CoreModule
{
    public abstract class GameDispacther
    {
        // USE THIS TO KNOW WHEN YOU CAN DISPATCH.
        public abstract void Init();
        internal virtual void StartDispatch() { ModLoader.OnSessionBegin += _init; }
        private void _init(object sender, EventArgs e) { Init(); }
        public static void Init<T>() where T : GameDispacther, new()
        {
            new T().StartDispatch();
        }
    }
}

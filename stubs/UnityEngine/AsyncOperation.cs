// Stand-in for the Unity engine's AsyncOperation of an asynchronous scene load: progress climbs to 0.9 over a few
// frames, then the scene is built at the end of a frame once allowSceneActivation is true, and isDone turns true.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        readonly Action activate;

        public float progress { get; private set; }
        public bool isDone { get; private set; }
        public bool allowSceneActivation { get; set; } = true;

        internal AsyncOperation(Action activate)
        {
            this.activate = activate;
            EngineLoop.Tweens += Tick;
        }

        void Tick()
        {
            if (progress < 0.9f)
            {
                progress = Math.Min(0.9f, progress + 0.1f);
                return;
            }
            if (allowSceneActivation && EngineLoop.PendingLoad == null)
            {
                EngineLoop.Tweens -= Tick;
                EngineLoop.PendingLoad = () =>
                {
                    activate();
                    progress = 1f;
                    isDone = true;
                };
            }
        }
    }
}

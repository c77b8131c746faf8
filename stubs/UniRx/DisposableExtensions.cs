// Stand-in for UniRx's AddTo (library not available here): the disposable is disposed when the component's object is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            if (component == null) { disposable.Dispose(); return disposable; }
            var trigger = component.GetComponent<DestroyTrigger>() ?? component.gameObject.AddComponent<DestroyTrigger>();
            trigger.Disposables.Add(disposable);
            return disposable;
        }

        private sealed class DestroyTrigger : Component
        {
            public readonly List<IDisposable> Disposables = new List<IDisposable>();

            internal override void EngineDestroyed()
            {
                foreach (var disposable in Disposables) disposable.Dispose();
            }
        }
    }
}

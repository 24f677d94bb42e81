/*
 * Base for save observers that subscribe to SaveController's save and load events in the
 * constructor and unsubscribe in Dispose. Subclasses supply a save key, the two handlers and the
 * step that applies a loaded snapshot.
 */
using System;
using GALMEZA.Game.SaveLoadModule;

namespace SaveSystem.Observers
{
    public abstract class AbstractObserver : IDisposable
    {
        protected abstract string SAVE_KEY { get; }

        protected abstract void OnSaveHandler(int saveID);

        protected abstract void OnLoadHandler(int Id);

        protected abstract void ApplySnapshot();

        protected AbstractObserver()
        {
            SaveController.OnSave += OnSaveHandler;
            SaveController.OnLoad += OnLoadHandler;
        }

        public void Dispose()
        {
            SaveController.OnSave -= OnSaveHandler;
            SaveController.OnLoad -= OnLoadHandler;
        }
    }
}

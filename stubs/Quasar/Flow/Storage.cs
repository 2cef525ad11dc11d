// Stand-in for the engine's storage manager (Quasar.GameUtils.Storage): runs save/load actions on the save folder.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Storage;

namespace Quasar.GameUtils.Storage
{
    /// <summary>
    /// Gives save/load actions a container over the save folder: &lt;root&gt;/&lt;container name&gt;,
    /// root being the environment variable AVATARPANIC_SAVE_ROOT if set, else the working directory.
    /// </summary>
    public class StorageManager
    {
        /// <summary>Name of the environment variable that moves the save root.</summary>
        public const string SaveRootVariable = "AVATARPANIC_SAVE_ROOT";

        private readonly List<Action<StorageContainer, object>> pending = new List<Action<StorageContainer, object>>();
        private bool saveEnabled = true;

        /// <summary>The shared storage manager.</summary>
        public static StorageManager Instance { get; } = new StorageManager();

        /// <summary>The container (folder) name; set by the game's constructor.</summary>
        public string ContainerName { get; set; } = "Save";

        /// <summary>The save folder now in use.</summary>
        public string Folder
        {
            get
            {
                string root = Environment.GetEnvironmentVariable(SaveRootVariable);
                if (string.IsNullOrEmpty(root))
                {
                    root = Directory.GetCurrentDirectory();
                }
                return Path.Combine(root, ContainerName);
            }
        }

        /// <summary>
        /// Whether saving is allowed; while false, posted saves wait and run when it is set back to true.
        /// </summary>
        public bool SaveEnabled
        {
            get
            {
                return saveEnabled;
            }
            set
            {
                saveEnabled = value;
                if (saveEnabled)
                {
                    Flush();
                }
            }
        }

        /// <summary>Runs the action now with the container.</summary>
        public void Exec(Action<StorageContainer, object> action)
        {
            action(new StorageContainer(Folder), null);
        }

        /// <summary>Runs a save action now, or when saving is enabled again.</summary>
        public void Post(Action<StorageContainer, object> action)
        {
            if (saveEnabled)
            {
                Exec(action);
            }
            else
            {
                pending.Add(action);
            }
        }

        private void Flush()
        {
            Action<StorageContainer, object>[] actions = pending.ToArray();
            pending.Clear();
            foreach (Action<StorageContainer, object> action in actions)
            {
                Exec(action);
            }
        }
    }
}

/*
 * Gives each test a fresh engine and its own temporary folder, and removes both in Dispose. The
 * folder serves as the persistent-data path, the base of the data and streaming-assets paths, and
 * the working directory. Tests run one at a time for the whole assembly, since these paths and the
 * working directory are shared by the process.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Survivor.Tests
{
    /// <summary>
    /// A fresh engine for each test: no live objects, a temporary persistent-data folder as the
    /// working directory, a fixed random seed. Serialized fields are set as a scene file would set them.
    /// </summary>
    public abstract class TestWorld : IDisposable
    {
        protected readonly string folder;
        /// <summary>
        /// Kept so Dispose can restore the working directory before the folder is deleted.
        /// </summary>
        private readonly string oldDirectory;

        protected TestWorld()
        {
            StandIn.Reset();
            StandIn.ThrowExceptions = true;
            StandIn.Seed(1234);
            // A new GUID per test keeps save files from being shared between tests, even across
            // runs.
            this.folder = Path.Combine(Path.GetTempPath(), "survivor-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.folder);
            Application.persistentDataPath = this.folder;
            Application.dataPath = Path.Combine(this.folder, "Data");
            Application.streamingAssetsPath = Path.Combine(this.folder, "Data", "StreamingAssets");
            this.oldDirectory = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(this.folder);
        }

        public void Dispose()
        {
            StandIn.Reset();
            Directory.SetCurrentDirectory(this.oldDirectory);
            // The folder is deleted only after the working directory has left it, with all its
            // contents.
            Directory.Delete(this.folder, true);
        }

        protected static void Set(object target, string field, object value)
        {
            // Base types are searched too, since a private field of a base class is not found on
            // the derived type.
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        protected void WriteFile(string relativePath, string content)
        {
            var path = Path.Combine(this.folder, relativePath);
            // Missing parent folders are created first, so nested paths such as a language
            // subfolder can be written.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }
    }
}

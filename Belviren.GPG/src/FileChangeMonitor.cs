/*
 * Runs one non-recursive watcher per target folder, and all of them feed a single shared changed
 * flag. HasChanged reports that flag only while enabled, and ResetChanged clears it. Watchers
 * raise events from construction onward, so a change seen while disabled still surfaces once
 * re-enabled unless reset first.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

internal sealed class FileChangeMonitor : IExpiryCondition
{
    private List<FileSystemWatcher> watchers = new List<FileSystemWatcher>();
    private bool changed;
    private bool enabled;

    internal FileChangeMonitor(IEnumerable<FileChangeMonitor.WatchTarget> targets, bool enabled)
    {
        foreach (FileChangeMonitor.WatchTarget target in targets)
        {
            string path = target.path;
            // The first missing folder aborts construction, with its path as the message.
            if (!Directory.Exists(path))
            {
                foreach (FileSystemWatcher created in watchers)
                {
                    created.EnableRaisingEvents = false;
                    created.Dispose();
                }
                watchers.Clear();
                throw new DirectoryNotFoundException(path);
            }
            // filter is the file-name pattern and filters selects which kinds of change raise
            // events.
            FileSystemWatcher fileSystemWatcher = new FileSystemWatcher(path, target.filter)
            {
                IncludeSubdirectories = false,
                NotifyFilter = target.filters
            };
            fileSystemWatcher.Changed += new FileSystemEventHandler(this.OnFileSystemChanged);
            fileSystemWatcher.Renamed += new RenamedEventHandler(this.OnFileSystemChanged);
            fileSystemWatcher.Created += new FileSystemEventHandler(this.OnFileSystemChanged);
            fileSystemWatcher.Deleted += new FileSystemEventHandler(this.OnFileSystemChanged);
            fileSystemWatcher.EnableRaisingEvents = true;
            watchers.Add(fileSystemWatcher);
        }
        SetEnabled(enabled);
        // Clears any flag set by events raised while later watchers were still being created.
        ResetChanged();
    }

    /// <summary>
    /// Detaches handlers and stops events only when the object is finalized.
    /// </summary>
    ~FileChangeMonitor()
    {
        foreach (FileSystemWatcher fileSystemWatcher in this.watchers)
        {
            fileSystemWatcher.EnableRaisingEvents = false;
            fileSystemWatcher.Changed -= new FileSystemEventHandler(this.OnFileSystemChanged);
            fileSystemWatcher.Renamed -= new RenamedEventHandler(this.OnFileSystemChanged);
            fileSystemWatcher.Created -= new FileSystemEventHandler(this.OnFileSystemChanged);
            fileSystemWatcher.Deleted -= new FileSystemEventHandler(this.OnFileSystemChanged);
        }
        this.watchers.Clear();
    }

    /// <summary>
    /// All four events share this handler; RenamedEventArgs derives from FileSystemEventArgs, so
    /// one signature serves both.
    /// </summary>
    private void OnFileSystemChanged(object sender, FileSystemEventArgs e)
    {
        this.changed = true;
    }

    [SpecialName]
    public bool GetEnabled() => enabled;
    [SpecialName]
    public void SetEnabled(bool enabled) => this.enabled = enabled;

    public bool HasChanged() => GetEnabled() && this.changed;

    public void ResetChanged()
    {
        this.changed = false;
    }

    internal sealed class WatchTarget
    {
        internal string path;
        internal string filter;
        /// <summary>
        /// By default only name changes and last-write updates are reported.
        /// </summary>
        internal NotifyFilters filters = NotifyFilters.FileName | NotifyFilters.LastWrite;
    }
}

/*
 * Moves settings from the old folder under the roaming application data to the new folder there,
 * and runs only when the old folder exists. The whole tree is copied first and overwrites existing
 * files; the old folder is renamed afterward by adding "OldDir" to its name. If the copy fails,
 * the rename is skipped and the old folder stays where it is. Any exception is only logged, so a
 * run that fails partway can leave copied files in the new folder while the old one is still in
 * place.
 */
using System;
using System.IO;
using Belviren.Tools.Logging;
namespace Belviren.GPG4O.Main;
public static class OldAppDataFileMoveService
{
    public static void Run()
    {
        if (OldFolderExists())
            MoveFilesInNewFolder();
    }

    private static bool OldFolderExists()
    {
        GupLogger.LogString("Running MoveOldAppDataFilesService");
        return DirectoryExists(GetOldSettingsFolderPath());
    }

    private static bool DirectoryExists(string? path)
    {
        if (string.IsNullOrEmpty(path))
            return false;
        return new DirectoryInfo(path).Exists;
    }

    private static string GetOldSettingsFolderPath()
    {
        return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), @"GPG4o");
    }

    private static string GetNewSettingsFolderPath()
    {
        return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), @"BelvirenOutlook");
    }

    private static void MoveFilesInNewFolder()
    {
        GupLogger.LogString("Dir exists copy files to new folder and rename old dir to OLDDIR.");
        try
        {
            CopyFilesRecursively(GetOldSettingsFolderPath(), GetNewSettingsFolderPath());

            // Directory.Move throws if the renamed folder already exists; the copy has already
            // happened by then and the error is only logged.
            Directory.Move(GetOldSettingsFolderPath(), GetOldSettingsFolderPath() + "OldDir");
        }
        catch (Exception e)
        {
            GupLogger.LogString("Error occured: " + e.Message);
        }
    }

    private static void CopyFilesRecursively(string sourcePath, string targetPath)
    {
        var source = new DirectoryInfo(sourcePath);
        var target = new DirectoryInfo(targetPath);

        CopyFilesRecursively(source, target);
    }

    private static void CopyFilesRecursively(DirectoryInfo sourceDir, DirectoryInfo destinationDir)
    {
        //Now Create all of the directories
        Directory.CreateDirectory(destinationDir.FullName);

        foreach (var fileInfo in sourceDir.GetFiles())
            fileInfo.CopyTo(Path.Combine(destinationDir.FullName, fileInfo.Name), true);

        foreach (var subDescendantDirectory in sourceDir.GetDirectories())
        {
            var nextTargetSubDir =
                destinationDir.CreateSubdirectory(subDescendantDirectory.Name);
            CopyFilesRecursively(subDescendantDirectory, nextTargetSubDir);
        }
    }
}

/*
 * Resolves the app's working folder under the machine-wide application data folder, joined with
 * the vendor and app folder names, and creates it on demand. The static constructor computes the
 * path once and tries to create the folder, ignoring any failure, so later calls can try again.
 * Callers then get the root or a named subfolder as a DirectoryInfo, check for the root with a
 * bool, or build a file path under it. Every member except path building reports failure as null
 * or false rather than throwing.
 */
using System;
using System.IO;

namespace App.Configuration
{
    public class WorkDirectories
    {
        #region Fields

        /// <summary>
        /// Set only by the static constructor; every other member reads it through
        /// WorkDirectoryPath.
        /// </summary>
        private static readonly string workDirectoryPath;

        #endregion

        #region Constructor

        static WorkDirectories()
        {
            workDirectoryPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                Path.Combine(
                    AppConstants.VendorFolderName,
                    AppConstants.AppFolderName
                )
            );

            if (Directory.Exists(WorkDirectoryPath))
            {
                return;
            }

            // A failed create is swallowed here so it does not break type initialization;
            // TryEnsureWorkDirectory or GetWorkDirectory can create the folder later.
            try
            {
                Directory.CreateDirectory(WorkDirectoryPath);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Properties

        public static string WorkDirectoryPath
        {
            get
            {
                return workDirectoryPath;
            }
        }

        #endregion

        #region GetWorkDirectory

        public static DirectoryInfo GetWorkDirectory
            (
                bool create          = true
            )
        {
            return
                GetOrCreateDirectory(
                    WorkDirectoryPath,
                    create
                );
        }

        #endregion

        #region GetWorkDirectory (sub directory)

        /// <summary>
        /// GetWorkPath runs before the try in GetOrCreateDirectory, so a null name throws
        /// ArgumentNullException from Path.Combine instead of returning null.
        /// </summary>
        public static DirectoryInfo GetWorkDirectory
            (
                string                                  name,
                bool                                    create           = true
            )
        {
            return
                GetOrCreateDirectory(
                    GetWorkPath(
                        name
                    ),
                    create
                );
        }

        #endregion

        #region GetOrCreateDirectory

        /// <summary>
        /// Returns the existing folder, the newly created one when create is true, or null when the
        /// folder is missing and create is false, or when any step throws.
        /// </summary>
        private static DirectoryInfo GetOrCreateDirectory
            (
                string                                  path,
                bool                                    create
            )
        {
            try
            {
                DirectoryInfo directory = new DirectoryInfo(path);
                if (directory.Exists)
                {
                    return
                        directory;
                }
                else
                {
                    if (create)
                    {
                        directory.Create();
                        return
                            directory;
                    }
                    else
                    {
                        return
                            null;
                    }
                }
            }
            catch
            {
            }

            return
                null;
        }

        #endregion

        #region TryEnsureWorkDirectory

        public static bool TryEnsureWorkDirectory
            (
                bool                                    create              = true
            )
        {
            try
            {
                if (Directory.Exists(WorkDirectoryPath))
                {
                    return
                        true;
                }
                else
                {
                    if (create)
                    {
                        Directory.CreateDirectory(WorkDirectoryPath);
                        return
                            true;
                    }
                    else
                    {
                        return
                            false;
                    }
                }
            }
            catch
            {
            }

            return
                false;
        }

        #endregion

        #region GetWorkPath

        /// <summary>
        /// Path.Combine returns name unchanged when it is a rooted path, so the result can fall
        /// outside the work folder.
        /// </summary>
        public static string GetWorkPath
            (
                string                                  name
            )
        {
            return
                Path.Combine(
                    WorkDirectoryPath,
                    name
                );
        }

        #endregion
    }
}

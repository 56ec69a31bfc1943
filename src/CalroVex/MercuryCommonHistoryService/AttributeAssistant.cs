/*
 * Sets or clears file attribute flags on one path or on a whole directory tree. Update picks the
 * Set or Clear operation and then applies it in one of two ways: to the path alone, or through
 * Loop, which applies it to the path and every entry beneath it. Errors go to the optional
 * callback instead of escaping. In recursive mode each failing entry is reported separately and
 * the remaining entries are still processed.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CalroVex.MercuryCommonHistoryService
{
    /// <summary>
    /// Helper function(s) related to file/directory attributes.
    /// </summary>
    public static class AttributeAssistant
    {
        #region Enumerator(s)

        public enum Action
        {
            SET,
            CLEAR
        }

        #endregion Enumerator(s)

        #region Delegate(s)

        private delegate void Operation(string path, FileAttributes attribute);

        #endregion Delegate(s)

        #region Methods

        public static void Update(string path, FileAttributes attribute, Action action, bool doRecursive, Action<Exception> error)
        {
            // Clear is the default, so any Action value other than SET clears.
            Operation method = Clear;
            if (action == Action.SET)
            {
                method = Set;
            }
            try
            {
                if (doRecursive)
                {
                    Loop(path, attribute, method, error);
                }
                else
                {
                    method(path, attribute); // top level only
                }
            }
            catch (Exception ex)
            {
                // Catches failures of the single top-level call, and in recursive mode also
                // failures to list the tree, such as a directory that does not exist.
                error?.Invoke(ex);
            }
        }

        private static void Loop(string path, FileAttributes attribute, Operation operation, Action<Exception> error)
        {
            List<string> paths = new List<string>(
                Directory.GetFileSystemEntries(path, "*", SearchOption.AllDirectories));
            // The root is inserted first so it is updated before any of its descendants.
            paths.Insert(0, path); // the path itself
            paths.ForEach((p) =>
            {
                try
                {
                    operation(p, attribute);
                }
                catch (Exception ex)
                {
                    error?.Invoke(ex);
                }
            });
        }

        private static bool IsSet(FileAttributes attributes, FileAttributes attribute)
        {
            return (attributes & attribute) == attribute;
        }

        private static void Set(string path, FileAttributes attribute)
        {
            FileAttributes attributes = File.GetAttributes(path);
            // With combined flags, every bit must already be present to skip the write; for
            // example, asking for ReadOnly|Hidden on a file that has only ReadOnly still writes.
            if (IsSet(attributes, attribute))
            {
                return;
            }

            File.SetAttributes(path, (attributes | attribute));
        }

        private static void Clear(string path, FileAttributes attribute)
        {
            FileAttributes attributes = File.GetAttributes(path);

            // The write is skipped only when none of the requested bits are set; any one set bit
            // leads to a write that removes all of them.
            if ((attributes & attribute) == 0)
            {
                return;
            }

            File.SetAttributes(path, (attributes & ~attribute));
        }

        #endregion Methods
    }
}

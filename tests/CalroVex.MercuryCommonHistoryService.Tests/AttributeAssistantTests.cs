/*
 * Tests AttributeAssistant.Update on a temporary tree of a root folder, a nested folder and a file
 * in each. A recursive set reaches all four entries, and a non-recursive clear touches only the
 * root. A missing path is reported once through the error callback instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Xunit;

namespace CalroVex.MercuryCommonHistoryService.Tests
{
    public class AttributeAssistantTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own uniquely named
        /// folder under the temp path.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string _nested;
        private readonly string _file;
        private readonly string _nestedFile;

        public AttributeAssistantTests()
        {
            this._nested = Path.Combine(this._root, "nested");
            this._file = Path.Combine(this._root, "run1.tri");
            this._nestedFile = Path.Combine(this._nested, "run2.tri");
            Directory.CreateDirectory(this._nested);
            File.WriteAllText(this._file, "1");
            File.WriteAllText(this._nestedFile, "2");
        }

        public void Dispose()
        {
            // Clears ReadOnly on all four entries first, since a test may have set it and
            // recursive deletion can fail on read-only entries.
            foreach (string path in new[] { this._root, this._nested, this._file, this._nestedFile })
            {
                File.SetAttributes(path, File.GetAttributes(path) & ~FileAttributes.ReadOnly);
            }
            Directory.Delete(this._root, true);
        }

        private bool IsReadOnly(string path)
        {
            return (File.GetAttributes(path) & FileAttributes.ReadOnly) != 0;
        }

        [Fact]
        public void SetRecursiveReachesTheRootAndEveryNestedEntry()
        {
            List<Exception> errors = new List<Exception>();

            // errors.Add is the error callback, so any failure would show up in the list rather
            // than as an exception.
            AttributeAssistant.Update(this._root, FileAttributes.ReadOnly, AttributeAssistant.Action.SET, true, errors.Add);

            Assert.Empty(errors);
            Assert.All(new[] { this._root, this._nested, this._file, this._nestedFile }, p => Assert.True(this.IsReadOnly(p), p));
        }

        [Fact]
        public void ClearNotRecursiveReachesOnlyTheRoot()
        {
            // Marks three entries read-only so the asserts below can tell which ones the
            // non-recursive clear reached; the nested file is not checked.
            foreach (string path in new[] { this._root, this._nested, this._file })
            {
                File.SetAttributes(path, File.GetAttributes(path) | FileAttributes.ReadOnly);
            }

            // The root has only one bit of the mask; that bit is still cleared.
            AttributeAssistant.Update(this._root, FileAttributes.ReadOnly | FileAttributes.Hidden, AttributeAssistant.Action.CLEAR, false, null);

            Assert.False(this.IsReadOnly(this._root));
            Assert.True(this.IsReadOnly(this._nested));
            Assert.True(this.IsReadOnly(this._file));
        }

        [Fact]
        public void MissingPathEndsInOneErrorAndNoThrow()
        {
            List<Exception> errors = new List<Exception>();

            AttributeAssistant.Update(Path.Combine(this._root, "missing"), FileAttributes.ReadOnly, AttributeAssistant.Action.SET, true, errors.Add);

            Assert.Single(errors);
        }
    }
}

// Replacement of the Docs.Word document component, which can't be had: the readers and writers
// that are not written yet (open issues). Reading answers null, which Form1 reports as unreadable.
using System;

namespace Docs.Word
{
    public partial class Document
    {
        public void WriteDOC(string FN) { throw new NotSupportedException(".doc writing is not written yet"); }
    }
}

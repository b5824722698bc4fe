using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using testprogram.testitem;

namespace testprogram.datalog
{
    /// <summary>
    /// This class is to write log output to a datalog file.
    /// </summary>
    public class Datalog : IDisposable
    {
        //---------------------------------------
        // Private data
        //---------------------------------------
        private StreamWriter m_DlogWriter;     // Datalog output stream
        private string m_FileName;

        //---------------------------------------
        // Functions
        //---------------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        public Datalog(string p_FileName)
        {
            m_FileName = p_FileName;
        }

        public Datalog()
        {
        }



        public void setFileName(string p_FileName)
        {
            m_FileName = p_FileName;
        }

        /// <summary>
        /// This method opens the datalog file for appending.
        /// </summary>
        /// <returns>True on success, false if the file could not be opened</returns>
        public Boolean Open()
        {
            try
            {
                // Opening in append mode keeps the earlier records. ASCII encoding turns any
                // non-ASCII character into '?'.
                this.m_DlogWriter = new StreamWriter(this.m_FileName, true, System.Text.Encoding.ASCII);
                return true;
            }
            catch (Exception e)
            {
                // Failures are reported to the operator and do not propagate, so callers must
                // check the return value.
                MessageBox.Show(e.Message, "P-Tool: Error in opening datalog file", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// This method closes the datalog file; Open appends to it again.
        /// </summary>
        public void Close()
        {
            if (this.m_DlogWriter != null)
            {
                this.m_DlogWriter.Close();
                this.m_DlogWriter = null;
            }
        }

        /// <summary>
        /// The open datalog file, null when it is not open.
        /// </summary>
        public StreamWriter Writer
        {
            get
            {
                return this.m_DlogWriter;
            }
        }

        public string FileName
        {
            get
            {
                return this.m_FileName;
            }
        }

        /// <summary>
        /// Closes the datalog file, which flushes the lines written to it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        { 
            if (disposing)
                this.Close();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

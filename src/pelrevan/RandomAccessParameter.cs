/*
 * Holds one named parameter: descriptive text, group and subgroup, a numeric address, a byte
 * width, a UI type code and the current value as a string. A flag records whether that value is
 * marked up to date. A change to Value clears the flag, and only an explicit write to UpToDate
 * sets it, so a caller that stores the value elsewhere must set UpToDate to true itself
 * afterwards.
 */
using System;

namespace pelrevan
{
    public class RandomAccessParameter : IDisposable
    {

        
        private string m_Name;
        private string m_Description;
        private string m_Group;
        private string m_SubGroup;
        private uint m_Address;
        private ushort m_UIType;
        private ushort m_NbBytes;
        private string m_Value;
        private bool m_UpToDate;

        

        /// <summary>
        /// Copies every argument as given, without checks. The parameter starts out not up to date,
        /// whatever value is passed.
        /// </summary>
        public RandomAccessParameter(string p_Name,string p_Description, string p_Group, string SubGroup, uint p_Address, ushort p_UIType, ushort p_NbBytes, string p_Value )
        {
            m_Name = p_Name;
            m_Description = p_Description;
            m_Group = p_Group;
            m_SubGroup = SubGroup;
            m_Address = p_Address;
            m_UIType = p_UIType;
            m_NbBytes = p_NbBytes;
            m_Value = p_Value;

            m_UpToDate = false;
        }

        /// <summary>
        /// Defaults are empty strings, address 0, UI type 1 and a width of 2 bytes, and the
        /// parameter starts out not up to date.
        /// </summary>
        public RandomAccessParameter()
        {
            m_Name = "";
            m_Description = "";
            m_Group = "";
            m_SubGroup = "";
            m_Address = 0;
            m_UIType = 1;
            m_NbBytes = 2;
            m_Value = "";

            m_UpToDate = false;
        }


        private void ReleaseResources()
        {
        }


        public string Name
        {
            get
            {
                return (m_Name);
            }

            set
            {
                m_Name = value;
            }
        }

        public string Description
        {
            get
            {
                return (m_Description);
            }

            set
            {
                m_Description = value;
            }
        }

        public string Group
        {
            get
            {
                return (m_Group);
            }

            set
            {
                m_Group = value;
            }
        }

        public string SubGroup
        {
            get
            {
                return (m_SubGroup);
            }

            set
            {
                m_SubGroup = value;
            }
        }

        public uint Address
        {
            get
            {
                return (m_Address);
            }

            set
            {
                m_Address = value;
            }
        }

        public ushort UIType
        {
            get
            {
                return (m_UIType);
            }

            set
            {
                m_UIType = value;
            }
        }

        public ushort NbBytes
        {
            get
            {
                return (m_NbBytes);
            }

            set
            {
                m_NbBytes = value;
            }
        }

        public string Value
        {
            get
            {
                return (m_Value);
            }

            set
            {
                // Only a real change clears UpToDate. Strings are compared by content, so writing
                // the same text again keeps the flag, and assigning an unchanged value does not
                // force another update.
                if (m_Value != value)
                {
                    m_Value = value;
                    // if was Up TO date then it is not anymore.
                    UpToDate = false;
                }

            }
        }

        public bool UpToDate
        {
            get
            {
                return (m_UpToDate);
            }

            set
            {
                m_UpToDate = value;
            }
        }

        /// <summary>
        /// Follows the standard dispose pattern. ReleaseResources has an empty body, so disposing
        /// has no effect beyond suppressing finalization.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                ReleaseResources();
            }
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

/*
 * Defines plain value types that describe palm-related rectangles by row and column bounds (R0,
 * C0, R1, C1) plus an ID and state bytes. The two PalmRegion versions differ in field widths and
 * content: v1 has byte-wide bounds and carries extra measurements and several state bytes, while
 * v2 has ushort bounds and derives a box area from them. Both PalmRegion types pair a static
 * PropertyList of names with getValueByName, so a caller can walk the list and read every value as
 * a uint by name. PalmCluster and PalmWater are bare holders with the same bound fields and no
 * lookup or validity logic.
 */
namespace pelrevan
{
    /// <summary>
    /// First layout: byte-wide bounds limit coordinates to 0 through 255, next to ushort
    /// measurements and four state bytes.
    /// </summary>
    public struct PalmRegion_v1
    {
        private byte m_ID;
        private byte m_R0;
        private byte m_C0;
        private byte m_R1;
        private byte m_C1;
        private byte m_nPk;
        private ushort m_Area;
        private ushort m_Energy;
        private ushort m_LTV;
        private ushort m_Time;
        private byte m_LTVState;
        private byte m_DecisionPointState;
        private byte m_PalmDetectionState;
        private byte m_PalmRejectionState;

        /// <summary>
        /// Set and read only through IsValid. Unlike v2, nothing here ties it to ID, so an ID of 0
        /// can still read as valid.
        /// </summary>
        private bool m_IsValid;

        /// <summary>
        /// Names accepted by getValueByName, in display order. Each entry except "ID" matches one
        /// branch there; "ID" has no branch of its own and is served by the final fallback return.
        /// </summary>
        public static string[] PropertyList = { "ID","R0","C0","R1","C1","nPk","Area","Energy","LTV","Time","LTVState","DecisionPointState","PalmDetectionState","PalmRejectionState" };
        
        public bool IsValid
        {
            get
            {
                return (m_IsValid);
            }

            set
            {
                m_IsValid = value;
            }
        }

        public byte LTVState
        {
            get
            {
                return (m_LTVState);
            }

            set
            {
                m_LTVState=value;
            }
        }

        public byte DecisionPointState
        {
            get
            {
                return (m_DecisionPointState);
            }

            set
            {
                m_DecisionPointState = value;
            }
        }

        
        public byte PalmDetectionState
        {
            get
            {
                return (m_PalmDetectionState);
            }

            set
            {
                m_PalmDetectionState = value;
            }
        }

        public byte PalmRejectionState
        {
            get
            {
                return (m_PalmRejectionState);
            }

            set
            {
                m_PalmRejectionState = value;
            }
        }

        public byte ID
        {
            get
            {
                return (m_ID);
            }
            set
            {
                m_ID=value;
            }
        }

        public byte R0
        {
            get
            {
                return (m_R0);
            }
            set
            {
                m_R0 = value;
            }
        }

        public byte C0
        {
            get
            {
                return (m_C0);
            }
            set
            {
                m_C0 = value;
            }
        }

        public byte R1
        {
            get
            {
                return (m_R1);
            }
            set
            {
                m_R1 = value;
            }
        }

        public byte C1
        {
            get
            {
                return (m_C1);
            }
            set
            {
                m_C1 = value;
            }
        }

        public byte nPk
        {
            get
            {
                return (m_nPk);
            }
            set
            {
                m_nPk = value;
            }
        }

        public ushort Area
        {
            get
            {
                return (m_Area);
            }
            set
            {
                m_Area = value;
            }
        }

        public ushort Energy
        {
            get
            {
                return (m_Energy);
            }
            set
            {
                m_Energy = value;
            }
        }

        public ushort LTV
        {
            get
            {
                return (m_LTV);
            }
            set
            {
                m_LTV = value;
            }
        }

        public ushort Time
        {
            get
            {
                return (m_Time);
            }
            set
            {
                m_Time = value;
            }
        }


        /// <summary>
        /// Maps a property name to its value widened to uint, by case-sensitive string comparison,
        /// so "area" does not match "Area". Byte and ushort members widen without loss, so an
        /// Energy of 65535 reads back as 65535. Any name that matches no branch falls through to
        /// return ID, including "ID", misspelled names and null, so an unknown name never raises an
        /// error.
        /// </summary>
        public uint getValueByName(string p_Name)
        {
            if (p_Name == "R0")
            {
                return (R0);
            }
            else if (p_Name == "C0")
            {
                return (C0);
            }
            else if (p_Name == "R1")
            {
                return (R1);
            }
            else if (p_Name == "C1")
            {
                return (C1);
            }
            else if (p_Name == "Area")
            {
                return (Area);
            }
            else if (p_Name == "DecisionPointState")
            {
                return (DecisionPointState);
            }
            else if (p_Name == "Energy")
            {
                return (Energy);
            }
            else if (p_Name == "LTV")
            {
                return (LTV);
            }
            else if (p_Name == "LTVState")
            {
                return (LTVState);
            }
            else if (p_Name == "nPk")
            {
                return (nPk);
            }
            else if (p_Name == "PalmDetectionState")
            {
                return (PalmDetectionState);
            }
            else if (p_Name == "PalmRejectionState")
            {
                return (PalmRejectionState);
            }
            else if (p_Name == "Time")
            {
                return (Time);
            }

            return (ID);
        }


    }

    /// <summary>
    /// Second layout: ushort bounds allow coordinates above 255, and validity depends on ID as well
    /// as on the stored flag.
    /// </summary>
    public struct PalmRegion_v2
    {

        private byte m_ID;
        private ushort m_R0;
        private ushort m_C0;
        private ushort m_R1;
        private ushort m_C1;
        private byte m_State;
        private ushort m_Area;

        private uint m_BoxArea;
        

        /// <summary>
        /// Second half of the validity rule. IsValid reads true only when this flag is set and ID
        /// is nonzero.
        /// </summary>
        private bool m_IsValid;

        /// <summary>
        /// Names accepted by getValueByName. As in v1, "ID" is served by the fallback return rather
        /// than by a branch of its own.
        /// </summary>
        public static string[] PropertyList = { "ID", "R0", "C0", "R1", "C1", "State", "Area", "BoxArea"};

        public byte State
        {
            get
            {
                return (m_State);
            }

            set
            {
                m_State = value;
            }
        }


        /// <summary>
        /// Writing ID also rewrites the validity flag: 0 clears it and any other value sets it. The
        /// order of writes therefore matters. Setting IsValid = false and then ID = 5 leaves the
        /// region valid, while setting ID = 5 and then IsValid = false leaves it invalid.
        /// </summary>
        public byte ID
        {
            get
            {
                return (m_ID);
            }
            set
            {
                m_ID = value;
                if (m_ID == 0)
                {
                    m_IsValid = false;
                }
                else
                {
                    m_IsValid = true;
                }
            }
        }

        public ushort R0
        {
            get
            {
                return (m_R0);
            }
            set
            {
                m_R0 = value;
            }
        }

        public ushort C0
        {
            get
            {
                return (m_C0);
            }
            set
            {
                m_C0 = value;
            }
        }

        public ushort R1
        {
            get
            {
                return (m_R1);
            }
            set
            {
                m_R1 = value;
            }
        }

        public ushort C1
        {
            get
            {
                return (m_C1);
            }
            set
            {
                m_C1 = value;
            }
        }

        public ushort Area
        {
            get
            {
                return (m_Area);
            }
            set
            {
                m_Area = value;
            }
        }
        /// <summary>
        /// Computed from the current bounds on every read as (R1 - R0) * (C1 - C0), with no +1, so
        /// the end bounds are exclusive. For example, R0 = 10, R1 = 30, C0 = 5, C1 = 25 gives 20 *
        /// 20 = 400, and equal bounds give 0. The formula expects R1 &gt;= R0 and C1 &gt;= C0.
        /// </summary>
        public uint BoxArea
        {
            get
            {
                return ((uint)(m_R1- m_R0)*(uint)(m_C1-m_C0));
            }
        }
        /// <summary>
        /// True only when ID is nonzero and the flag is set. A default struct has ID 0, so it reads
        /// invalid. Setting this to true while ID is 0 still reads false until a nonzero ID is
        /// written.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if ((m_ID == 0) || !m_IsValid)
                {
                    return (false);
                }
                else
                {
                    return (true);
                }
             
            }

            set
            {
                m_IsValid = value;
            }
        }
        /// <summary>
        /// Same lookup as in v1, over v2's members. BoxArea is computed at call time from the
        /// bounds. "ID", any unmatched name and null all return ID.
        /// </summary>
        public uint getValueByName(string p_Name)
        {
            if (p_Name == "R0")
            {
                return (R0);
            }
            else if (p_Name == "C0")
            {
                return (C0);
            }
            else if (p_Name == "R1")
            {
                return (R1);
            }
            else if (p_Name == "C1")
            {
                return (C1);
            }
            else if (p_Name == "State")
            {
                return (State);
            }
            else if (p_Name == "Area")
            {
                return (Area);
            }
            else if (p_Name == "BoxArea")
            {
                return (BoxArea);
            }

            return (ID);
        }

    }

   /// <summary>
   /// Holds only bounds, ID and state. Unlike the region types it has no validity flag and no name
   /// lookup, so callers read the properties directly.
   /// </summary>
   public struct PalmCluster
    {

        private byte m_ID;
        private ushort m_R0;
        private ushort m_C0;
        private ushort m_R1;
        private ushort m_C1;
        private byte m_State;

        
        public byte State
        {
            get
            {
                return (m_State);
            }

            set
            {
                m_State = value;
            }
        }


        public byte ID
        {
            get
            {
                return (m_ID);
            }
            set
            {
                m_ID = value;
            }
        }

        public ushort R0
        {
            get
            {
                return (m_R0);
            }
            set
            {
                m_R0 = value;
            }
        }

        public ushort C0
        {
            get
            {
                return (m_C0);
            }
            set
            {
                m_C0 = value;
            }
        }

        public ushort R1
        {
            get
            {
                return (m_R1);
            }
            set
            {
                m_R1 = value;
            }
        }

        public ushort C1
        {
            get
            {
                return (m_C1);
            }
            set
            {
                m_C1 = value;
            }
        }
        

    }

    /// <summary>
    /// Field for field the same as PalmCluster, but a distinct type, so a value of one cannot be
    /// passed where the other is expected.
    /// </summary>
    public struct PalmWater
    {

        private byte m_ID;
        private ushort m_R0;
        private ushort m_C0;
        private ushort m_R1;
        private ushort m_C1;
        private byte m_State;


        public byte State
        {
            get
            {
                return (m_State);
            }

            set
            {
                m_State = value;
            }
        }


        public byte ID
        {
            get
            {
                return (m_ID);
            }
            set
            {
                m_ID = value;
            }
        }

        public ushort R0
        {
            get
            {
                return (m_R0);
            }
            set
            {
                m_R0 = value;
            }
        }

        public ushort C0
        {
            get
            {
                return (m_C0);
            }
            set
            {
                m_C0 = value;
            }
        }

        public ushort R1
        {
            get
            {
                return (m_R1);
            }
            set
            {
                m_R1 = value;
            }
        }

        public ushort C1
        {
            get
            {
                return (m_C1);
            }
            set
            {
                m_C1 = value;
            }
        }
    }


}

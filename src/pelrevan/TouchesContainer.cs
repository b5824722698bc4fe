/*
 * Holds touch and pen input data. TouchUSBDescriptor picks one of two report settings from a
 * firmware version string. OneTouch and OnePen each hold a single contact, and TouchesContainer
 * and PensContainer keep fixed-size arrays of them. Given zero, the containers fall back to 60
 * touches or 5 pens. Assign copies another container element by element into the existing array.
 * Because OneTouch and OnePen are structs, the arrays returned by touches and pens are edited in
 * place through their index, as Assign itself does.
 */
using System;
using pelrevan;
namespace pelrevan
{
    public class TouchUSBDescriptor
    {
        public enum TouchReportBitID
        {
            /// <summary>
            /// The constructor always chooses this together with the MaskTouchID member of the same
            /// name.
            /// </summary>
            _DEFAULT = 3,   
            _32TOUCHES = 1
        };
        public enum MaskTouchID
        {
            /// <summary>
            /// ANDed with a value, 0x1f keeps its low five bits (0..31); 0x7f for _32TOUCHES keeps
            /// seven bits (0..127).
            /// </summary>
            _DEFAULT = 0x0000001f,
            _32TOUCHES = 0x0000007f
        };
        private TouchReportBitID m_touch_report_bit_id;
        private MaskTouchID m_mask_touch_bit_id;
        public TouchUSBDescriptor(string FWVersion)
        {
            // FW Version 2.6.1 is regresstion to the old version; ( > 2.7 ) supports 32 touches ( from fw_patch0 )
            if ( FWVersion.StartsWith( "2.7" ) || ( FWVersion.StartsWith("2.6.1") && ( !FWVersion.StartsWith("2.6.10") ) && ( !FWVersion.StartsWith("2.6.1.") ))) {
                m_touch_report_bit_id = TouchReportBitID._32TOUCHES;
                m_mask_touch_bit_id = MaskTouchID._32TOUCHES;
            }
            else {
                m_touch_report_bit_id = TouchReportBitID._DEFAULT;
                m_mask_touch_bit_id = MaskTouchID._DEFAULT;
            }
        }
        public TouchReportBitID reportBitID {
        	get {
        		return m_touch_report_bit_id;
        	}
        }
        public MaskTouchID maskTouchID {
            get {
                return m_mask_touch_bit_id;
            }
        }
    }
	public struct OneTouch
	{
		private UInt16 m_Width;
		private UInt16 m_Height;
		private UInt16 m_Azimuth;
		private float m_x;
		private float m_y;
		private UInt16 m_xu;
		private UInt16 m_yu;
		private UInt16 m_z;
		private UInt16 m_t;
		private Boolean m_tipsw;
		private Byte m_ID;
		private bool m_drawn;


		public UInt16 width { get{return m_Width;} set{m_Width = value;} }
		public UInt16 height { get{return m_Height;} set{m_Height = value;} }
		public UInt16 azimuth { get{return m_Azimuth;} set{m_Azimuth = value;} }
		public float x { get{return m_x;} set{m_x = value;} }
		public float y { get{return m_y;} set{m_y = value;} }
		public UInt16 xu { get{return m_xu;} set{m_xu = value;} }
		public UInt16 yu { get{return m_yu;} set{m_yu = value;} }
		public UInt16 z { get{return m_z;} set{m_z = value;} }
		public UInt16 t { get{return m_t;} set{m_t = value;} }
		public Boolean tipsw { get{return m_tipsw;} set{m_tipsw = value;} }
		/// <summary>
		/// Assigning an ID also resets drawn to false, so a reused slot counts as not yet drawn.
		/// Any code that copies drawn must set it after ID.
		/// </summary>
		public Byte ID { get{return m_ID;} set{m_ID = value; drawn = false;} }
		public bool drawn { get{return m_drawn;} set{m_drawn = value;} }
	}
	public class TouchesContainer : IDisposable
	{
		private Byte m_nTotal;
		private Byte m_nMax;
		private UInt16 m_TimeStamp;
		private OneTouch[] m_Touches;
		/// <summary>
		/// Zero means the default of 60 slots; because p_nMax is a Byte, there are at most 255.
		/// </summary>
		public TouchesContainer(Byte p_nMax)
		{
			if(0 == p_nMax)
				p_nMax = 60;
			m_Touches = new OneTouch[p_nMax];
			m_TimeStamp = 0;
			m_nMax = p_nMax;
		}
		public TouchesContainer()
		{
			m_Touches = new OneTouch[60];
			m_TimeStamp = 0;
			m_nMax = 60;
		}
		/// <summary>
		/// Only drops the array reference, since there is nothing unmanaged to release; after
		/// disposal, touches is null.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if(disposing){
				if ( m_Touches != null ){
					m_Touches = null;
				}		
			}
		}
 
		/// <summary>
		/// Copies the source's counts and timestamp, then nMax slots, into this container's
		/// existing array. Both arrays must hold at least the source's nMax entries, or indexing
		/// throws. drawn is copied after ID because setting ID clears it.
		/// </summary>
		public void Assign(TouchesContainer p_TouchesContainer)
		{
			m_nTotal = p_TouchesContainer.m_nTotal;
			m_TimeStamp = p_TouchesContainer.m_TimeStamp;
			m_nMax = p_TouchesContainer.m_nMax;
			for(int i= 0; i < m_nMax; ++i){
				m_Touches[i].ID = p_TouchesContainer.m_Touches[i].ID;
				m_Touches[i].t = p_TouchesContainer.m_Touches[i].t;
				m_Touches[i].x = p_TouchesContainer.m_Touches[i].x;
				m_Touches[i].xu = p_TouchesContainer.m_Touches[i].xu;
				m_Touches[i].y = p_TouchesContainer.m_Touches[i].y;
				m_Touches[i].yu = p_TouchesContainer.m_Touches[i].yu;
				m_Touches[i].z = p_TouchesContainer.m_Touches[i].z;
				m_Touches[i].tipsw = p_TouchesContainer.m_Touches[i].tipsw;
				m_Touches[i].drawn = p_TouchesContainer.m_Touches[i].drawn;
			}
		}		
		/// <summary>
		/// Swaps in a new array of p_nMax slots (60 for zero). Every element starts at its default,
		/// with zero coordinates and tipsw and drawn false; existing touches are dropped, not
		/// copied.
		/// </summary>
		public void Resize(Byte p_nMax)
		{
			if ( m_Touches != null ){
				m_Touches = null;
			}
			if(p_nMax > 0)
				m_Touches = new OneTouch [p_nMax];
			else
				m_Touches = new OneTouch [60];
		}
		
		
		public Byte nTotal {get{return m_nTotal;} set{m_nTotal = value;} }
		public Byte nMax {get{return m_nMax;} set{m_nMax = value;} }
		public UInt16 TimeStamp {get{return m_TimeStamp;} set{m_TimeStamp = value;} }
		/// <summary>
		/// Returns the live array, not a copy. Since OneTouch is a struct, touches[i].x = v changes
		/// the stored element, while editing a copy held in a local does not.
		/// </summary>
		public OneTouch[] touches { get{return m_Touches;} set{m_Touches = value;} }
		public void Dispose()
		{
			// A second call only finds the array already null.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	/// <summary>
	/// Unlike OneTouch, setting ID here leaves drawn unchanged.
	/// </summary>
	public struct OnePen
	{
		private float m_x, m_y;
		private UInt16 m_xu, m_yu;
		private UInt16 m_z;
		private Boolean m_tipsw, m_eraser;
		private Byte m_ID;
		private bool m_drawn;

		public float x { get{return m_x;} set{m_x = value;} }
		public float y { get{return m_y;} set{m_y = value;} }
		public UInt16 xu { get{return m_xu;} set{m_xu = value;} }
		public UInt16 yu { get{return m_yu;} set{m_yu = value;} }
		public UInt16 z { get{return m_z;} set{m_z = value;} }
		public Boolean tipsw { get{return m_tipsw;} set{m_tipsw = value;} }
		public Boolean eraser { get{return m_eraser;} set{m_eraser = value;} }
		public Byte ID { get{return m_ID;} set{m_ID = value;} }
		public bool drawn {	get{return m_drawn;}set{m_drawn = value;} }
	}
	public class PensContainer : IDisposable
	{
		private Byte m_nTotal;
		private Byte m_nMax;
		private OnePen[] m_Pens;
		/// <summary>
		/// Zero means the default of 5 pens.
		/// </summary>
		public PensContainer(Byte p_nMax)
		{
			if(0 == p_nMax)
				p_nMax = 5;
			m_Pens = new OnePen[p_nMax];
			m_nMax = p_nMax;
		}
		public PensContainer()
		{
			m_Pens = new OnePen[5];
			m_nMax = 5;
		}
		protected virtual void Dispose(bool disposing)
		{
			if(disposing){
				if ( m_Pens != null ){
					m_Pens = null;
				}		
			}
		}
 
		/// <summary>
		/// Does the same element-by-element copy as TouchesContainer.Assign, and needs both arrays
		/// to hold the source's nMax entries; there is no timestamp to copy.
		/// </summary>
		public void Assign(PensContainer p_PensContainer)
		{
			m_nTotal = p_PensContainer.m_nTotal;
			m_nMax = p_PensContainer.m_nMax;

			for(int i= 0; i < m_nMax; i++){
				m_Pens[i].ID = p_PensContainer.m_Pens[i].ID;
				m_Pens[i].x = p_PensContainer.m_Pens[i].x;
				m_Pens[i].xu = p_PensContainer.m_Pens[i].xu;
				m_Pens[i].y = p_PensContainer.m_Pens[i].y;
				m_Pens[i].yu = p_PensContainer.m_Pens[i].yu;
				m_Pens[i].z = p_PensContainer.m_Pens[i].z;
				m_Pens[i].tipsw = p_PensContainer.m_Pens[i].tipsw;
				m_Pens[i].eraser = p_PensContainer.m_Pens[i].eraser;
				m_Pens[i].drawn = p_PensContainer.m_Pens[i].drawn;
			}
		}		
		/// <summary>
		/// Swaps in a new, zeroed array of p_nMax pens (5 for zero), dropping the old entries.
		/// </summary>
		public void Resize(Byte p_nMax)
		{
			if ( m_Pens != null ){
				m_Pens = null;
			}
			if(p_nMax > 0)
				m_Pens = new OnePen [p_nMax];
			else
				m_Pens = new OnePen [5];
		}

		public Byte nTotal {get{return m_nTotal;} set{m_nTotal = value;} }
		public Byte nMax {get{return m_nMax;} set{m_nMax = value;} }
		/// <summary>
		/// Like touches, this returns the live array of structs, so pens[i].x = v edits the stored
		/// pen.
		/// </summary>
		public OnePen[] pens { get{return m_Pens;} set{m_Pens = value;} }
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}

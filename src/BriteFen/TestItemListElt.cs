/*
 * Holds a test type and a combined name-and-description, both set once by the constructor and
 * exposed read-only.
 */
namespace BriteFen{
public class TestItemListElt {
    private string m_TestType;
    private string m_NameAndDescription;
    /// <summary>
    /// Arguments are stored as given, with no null or empty checks.
    /// </summary>
    public TestItemListElt(string p_TestType, string p_NameAndDescription){
        m_TestType = p_TestType;
        m_NameAndDescription = p_NameAndDescription;
    }
    public string TestType {
        get { return m_TestType; }
    }
    public string NameAndDescription {
        get { return m_NameAndDescription; }
    }
}
}

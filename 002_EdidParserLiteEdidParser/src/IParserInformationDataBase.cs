/*
 * Contract Parser uses to map a decoded three-letter manufacturer ID to a vendor name.
 */
namespace EdidParserLite.EdidParser
{
    public interface IParserInformationDataBase
    {
        string GetManufacturerFromID(string manufacturerID);
    }
}

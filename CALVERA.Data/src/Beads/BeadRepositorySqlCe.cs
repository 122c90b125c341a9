/*
 * Stores beads in the SQL Server Compact table Beads as XML whose root element is Bead. Reading
 * passes no getEntity delegate, because SerializeHelper calls it only for entity-list properties
 * and Bead has none.
 */
using CALVERA.Model.Helpers;
using CALVERA.Model.Beads;
using CALVERA.Repo.Repositories;
using System.Xml;
namespace CALVERA.Data.Beads
{
    public class BeadRepositorySqlCe : SQLCERepositoryXml<Bead>, IBeadRepository
    {

        public override string GetTableName()
        {
            return "Beads";
        }

        public override Bead BuildEntity(string data)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(data);
            return SerializeHelper.CreateEntityFromXmlDoc<Bead>(document, "Bead", null);
        }

        public override string BuildEntityXml(Bead bead)
        {
            return SerializeHelper.CreateXmlDocFromEntity(bead, "Bead").OuterXml;
        }
    }
}

/*
 * This is the SQL Server counterpart of the SQL CE unit repository, using the same "Units" table
 * and "Unit" element. Units copied between the two stores therefore keep a single XML shape.
 */
using CALVERA.Model.Helpers;
using CALVERA.Model.Templates;
using CALVERA.Model.Units;
using CALVERA.Repo.Repositories;
using System.Xml;
namespace CALVERA.Data.Units
{
    public class UnitRepositorySqlServer : SQLServerRepositoryXml<Unit>, IUnitRepository
    {

        public override string GetTableName()
        {
            return "Units";
        }

        public override Unit BuildEntity(string data)
        {
            XmlDocument document = new XmlDocument();
            // Malformed stored XML makes LoadXml throw before any unit is built.
            document.LoadXml(data);
            return SerializeHelper.CreateEntityFromXmlDoc<Unit>(document, "Unit", null);
        }

        public override string BuildEntityXml(Unit unit)
        {
            return SerializeHelper.CreateXmlDocFromEntity(unit, "Unit").OuterXml;
        }
    }
}

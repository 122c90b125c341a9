using System.Xml;
using CALVERA.Model.BeadGroups;
using CALVERA.Errors;
using CALVERA.Repo.Domain;
using System.Linq;
using CALVERA.Model.Helpers;
using CALVERA.Repo.Repositories;

namespace CALVERA.Data.BeadGroups
{
    /// <summary>
    /// This is the SQLServer implementation of the bead group repository. 
    /// </summary>
    public class BeadGroupRepositorySqlServer : SQLServerRepositoryXml<BeadGroup>, IBeadGroupRepository
    {
        /// <summary>
        /// SQLServerRepositoryXml Class must have a GetTableName method. This returns the table name
        /// </summary>
        /// <returns></returns>
        public override string GetTableName()
        {
            // Table that holds each bead group as one serialized XML record.
            return "BeadGroups";
        }

        /// <summary>
        /// Builds the entity from its stored xml data
        /// </summary>
        /// <param name="xmlData"></param>
        /// <returns></returns>
        public override BeadGroup BuildEntity(string xmlData)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xmlData);
            // Rebuilds the group from the stored XML; the bead delegate resolves the beads it
            // refers to.
            return SerializeHelper.CreateEntityFromXmlDoc<BeadGroup>(xmlDoc, typeof(BeadGroup).Name, GetEntityHelper.GetBeadDelegate);
        }

        /// <summary>
        /// Builds the xml data stored for the entity
        /// </summary>
        /// <param name="beadGroup"></param>
        /// <returns></returns>
        public override string BuildEntityXml(BeadGroup beadGroup)
        {
            // Produces the XML string that BuildEntity reads back, so both sides must use the same
            // root name.
            return SerializeHelper.CreateXmlDocFromEntity(beadGroup, typeof(BeadGroup).Name).OuterXml;
        }
    }
}

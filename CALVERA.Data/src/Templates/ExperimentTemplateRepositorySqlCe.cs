/*
 * Converts ExperimentTemplate entities to and from XML strings for the "ExperimentTemplates" table
 * of the SQL CE store. Both directions use "Template" as the element name, so a string written by
 * BuildEntityXml can be read back by BuildEntity.
 */
using CALVERA.Model.Helpers;
using CALVERA.Model.Templates;
using CALVERA.Repo.Repositories;
using System.Xml;
namespace CALVERA.Data.Templates
{
    public class ExperimentTemplateRepositorySqlCe : SQLCERepositoryXml<ExperimentTemplate>, IExperimentTemplateRepository
    {
        public override string GetTableName()
        {
            return "ExperimentTemplates";
        }

        public override ExperimentTemplate BuildEntity(string data)
        {
            XmlDocument document = new XmlDocument();
            // Malformed stored XML makes LoadXml throw an XmlException before any entity is built.
            document.LoadXml(data);
            return SerializeHelper.CreateEntityFromXmlDoc<ExperimentTemplate>(document, "Template", null);
        }

        public override string BuildEntityXml(ExperimentTemplate experimentTemplate)
        {
            return SerializeHelper.CreateXmlDocFromEntity(experimentTemplate, "Template").OuterXml;
        }
    }
}

/*
 * Exposes experiment templates as static methods over one repository, obtained once from
 * RepositoryFactory in the static constructor and shared by all calls. Names are compared ignoring
 * case in lookups, in the existence check and in the uniqueness rule applied on save. Import and
 * export use XML files with a "PlexTemplate" root, which is not the "Template" element the
 * repositories store.
 */
using CALVERA.Errors;
using CALVERA.Model.Helpers;
using CALVERA.Model.Templates;
using CALVERA.Repo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
namespace CALVERA.Data.Templates
{
    public static class ExperimentTemplateService
    {
        private static IExperimentTemplateRepository _repository;
        static ExperimentTemplateService()
        {
            _repository = RepositoryFactory.GetRepository<IExperimentTemplateRepository, ExperimentTemplate>(true);
        }

        public static IList<ExperimentTemplate> ListAllExperimentTemplate()
        {
            return _repository.List();
        }

        public static ExperimentTemplate GetExperimentTemplateById(string id)
        {
            return _repository.GetById(id, true);
        }


        /// <summary>
        /// Upper-cases both sides, so "Assay" matches "ASSAY". Throws if more than one stored
        /// template has the name under that comparison.
        /// </summary>
        public static ExperimentTemplate GetExperimentTemplateByName(string name)
        {
            return _repository.List().SingleOrDefault(t => t.Name.ToUpper() == name.ToUpper());
        }

        public static void SaveExperimentTemplate(ExperimentTemplate experimentTemplate)
        {
            // Rejects the save when a template with a different UniqueId already has the same
            // name, ignoring case. The template's own stored copy is excluded, so saving it again
            // under its current name succeeds.
            if (_repository.List()
                .SingleOrDefault(f => f.UniqueId != experimentTemplate.UniqueId && f.Name.ToUpper() == experimentTemplate.Name.ToUpper()) != null)
            {
                throw new LocalizableException(ELocalizableError.TemplateWithIdenticalNameAlreadyExists);
            }

            _repository.Persist(experimentTemplate);
        }


        /// <summary>
        /// Re-reads the stored template and persists it again; the object passed in is not changed.
        /// A missing template ends the call, and any exception, including the duplicate-name one,
        /// is caught and dropped.
        /// </summary>
        public static void ReloadTemplate(ExperimentTemplate experimentTemplate)
        {
            try
            {
                var actualTemplate = GetExperimentTemplateById(experimentTemplate.UniqueId);
                if (actualTemplate == null)
                {
                    return;
                }

                SaveExperimentTemplate(actualTemplate);
            }
            catch
            {
            }
        }

        public static void DeleteExperimentTemplate(ExperimentTemplate experimentTemplate)
        {
            _repository.Delete(experimentTemplate);
        }


        /// <summary>
        /// True when at least one stored template has this name, ignoring case.
        /// </summary>
        public static bool IsTemplateExists(string templateName)
        {
            return _repository.List().Count(p => p.Name.ToUpper() == templateName.ToUpper()) > 0;
        }

        public static void ImportTemplate(string fileName)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                document.Load(fileName);
                ExperimentTemplate experimentTemplate = SerializeHelper.CreateEntityFromXmlDoc<ExperimentTemplate>(document, "PlexTemplate", null);
                // A new GUID replaces any id read from the file. Importing the same file twice
                // therefore fails on the duplicate-name check instead of overwriting the first
                // copy.
                experimentTemplate.UniqueId = Guid.NewGuid().ToString();
                SaveExperimentTemplate(experimentTemplate);
            }
            catch
            {
                throw;
            }
        }

        public static void ExportTemplate(ExperimentTemplate sourceTemplate, string pFileName)
        {
            try
            {
                // Writes the same "PlexTemplate" root that ImportTemplate reads, so an exported
                // file can be imported again.
                var doc = SerializeHelper.CreateXmlDocFromEntity(sourceTemplate, "PlexTemplate");
                doc.Save(pFileName);
            }
            catch
            {
                throw;
            }
        }
    }
}

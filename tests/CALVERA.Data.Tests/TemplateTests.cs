/*
 * Takes an experiment template through ExperimentTemplateService: save, list, lookup by id and by
 * name, reload, export to XML, delete, and import back. The imported template must get a new id
 * while keeping the name.
 */
using System.IO;
using CALVERA.Data.Templates;
using CALVERA.Model.Templates;
using Xunit;

namespace CALVERA.Data.Tests
{
    public class TemplateTests : DatabaseTest
    {
        [Fact]
        public void TemplateIsFoundExportedDeletedAndImportedUnderANewId()
        {
            var template = new ExperimentTemplate { Name = NewName() };
            ExperimentTemplateService.SaveExperimentTemplate(template);

            Assert.Contains(template, ExperimentTemplateService.ListAllExperimentTemplate());
            Assert.Equal(template.Name, ExperimentTemplateService.GetExperimentTemplateById(template.UniqueId).Name);
            // Name lookup ignores case: the upper-cased name finds the same cached instance.
            Assert.Same(template, ExperimentTemplateService.GetExperimentTemplateByName(template.Name.ToUpper()));
            Assert.True(ExperimentTemplateService.IsTemplateExists(template.Name.ToUpper()));
            // ReloadTemplate replaces the cached instance, so a later lookup by name returns a
            // different object.
            ExperimentTemplateService.ReloadTemplate(template);
            Assert.NotSame(template, ExperimentTemplateService.GetExperimentTemplateByName(template.Name));

            string fileName = Path.Combine(Folder, NewName() + ".xml");
            ExperimentTemplateService.ExportTemplate(template, fileName);
            ExperimentTemplateService.DeleteExperimentTemplate(template);
            Assert.False(ExperimentTemplateService.IsTemplateExists(template.Name));

            // The exported file is imported after the original was deleted. The result is found
            // under the same name but a different UniqueId, and the new id resolves to it.
            ExperimentTemplateService.ImportTemplate(fileName);
            ExperimentTemplate imported = ExperimentTemplateService.GetExperimentTemplateByName(template.Name);
            Assert.NotEqual(template.UniqueId, imported.UniqueId);
            Assert.Equal(template.Name, ExperimentTemplateService.GetExperimentTemplateById(imported.UniqueId).Name);
        }
    }
}

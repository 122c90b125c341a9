/*
 * Checks that each service refuses a second record with a name already in use. The refusal comes
 * as a LocalizableException carrying a per-type error code. Every name is a fresh GUID, so only
 * the deliberate duplicate collides.
 */
using System;
using CALVERA.Data.BeadGroups;
using CALVERA.Data.Templates;
using CALVERA.Data.Units;
using CALVERA.Data.Users;
using CALVERA.Errors;
using CALVERA.Model.BeadGroups;
using CALVERA.Model.Templates;
using CALVERA.Model.Units;
using CALVERA.Model.Users;
using Xunit;

namespace CALVERA.Data.Tests
{
    public class UniqueNameTests : DatabaseTest
    {
        [Fact]
        public void ANameOrLoginNameInUseIsRefused()
        {
            User user = SaveAdmin(null);
            // The second user reuses only the login name; that alone is enough for the refusal.
            AssertRefused(ELocalizableError.LoginNameAreadyExists, () => UserService.SaveUser(new User { LoginName = user.LoginName, IsAdmin = true }));

            string name = NewName();
            UnitService.SaveUnit(new Unit { Name = name });
            AssertRefused(ELocalizableError.UnitsAlreadyExists, () => UnitService.SaveUnit(new Unit { Name = name }));
            ExperimentTemplateService.SaveExperimentTemplate(new ExperimentTemplate { Name = name });
            AssertRefused(ELocalizableError.TemplateWithIdenticalNameAlreadyExists, () => ExperimentTemplateService.SaveExperimentTemplate(new ExperimentTemplate { Name = name }));
            // Templates are also refused when only the case differs, which the upper-cased GUID
            // name shows.
            AssertRefused(ELocalizableError.TemplateWithIdenticalNameAlreadyExists, () => ExperimentTemplateService.SaveExperimentTemplate(new ExperimentTemplate { Name = name.ToUpper() }));
            BeadGroupService.SaveBeadGroup(BeadGroup.Create(name, ""));
            AssertRefused(ELocalizableError.NameExisted, () => BeadGroupService.SaveBeadGroup(BeadGroup.Create(name, "")));
        }

        /// <summary>
        /// Asserts that save throws LocalizableException and that its Error equals expected. Any
        /// other exception type, or no exception, fails the test.
        /// </summary>
        private static void AssertRefused(ELocalizableError expected, Action save)
        {
            Assert.Equal(expected, Assert.Throws<LocalizableException>(save).Error);
        }
    }
}

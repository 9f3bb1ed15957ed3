/*
 * Checks the order in which SetPlateTemplates lists the facade's templates: predefined before
 * user-defined, then by ascending well count, then by name. Traced on this data, the predefined
 * templates A 96, Z 96 and B 384 come first, since 96 is less than 384. They are followed by Mine
 * 24 and Mine 96.
 */
using System.Linq;
using System.Threading.Tasks;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.UI.SessionBrowserModule.ViewModels;
using Xunit;

namespace SessionBrowser.Tests
{
    public class PlateTemplateViewModelTests
    {
        [Fact]
        public async Task ListsPredefinedFirstThenByWellCountThenByName()
        {
            var facade = new SessionBrowserFacade(new[]
            {
                new PlateTemplate { Name = "Mine 96", Type = PlateTemplateType.UserDefined, WellCount = 96 },
                new PlateTemplate { Name = "B 384", Type = PlateTemplateType.Predefined, WellCount = 384 },
                new PlateTemplate { Name = "Z 96", Type = PlateTemplateType.Predefined, WellCount = 96 },
                new PlateTemplate { Name = "A 96", Type = PlateTemplateType.Predefined, WellCount = 96 },
                new PlateTemplate { Name = "Mine 24", Type = PlateTemplateType.UserDefined, WellCount = 24 },
            });

            var viewModel = new PlateTemplateViewModel(facade);
            // Awaited so the list is filled before the assertion reads it.
            await viewModel.SetPlateTemplates();

            Assert.Equal(new[] { "A 96", "Z 96", "B 384", "Mine 24", "Mine 96" }, viewModel.PlateTemplates.Select(t => t.Name));
        }
    }
}

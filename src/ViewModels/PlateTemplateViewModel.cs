/*
 * Loads plate templates from the facade, sorts them and publishes them as an observable
 * collection. The constructor starts the first load, and SetPlateTemplates lets callers reload and
 * await completion.
 */
using Brimerel.MIP.UI.App.WpfUI.Common.ViewModels;
using Brimerel.MIP.Platform.Common;
using Brimerel.MIP.Platform.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Brimerel.MIP.UI.SessionBrowserModule.ViewModels
{
    public class PlateTemplateViewModel : NotifyBaseClass, IPlateTemplatesViewModel
    {
        private readonly ISessionBrowserFacade _facade;

        public PlateTemplateViewModel(ISessionBrowserFacade facade)
        {
            _facade = facade;

            // Not awaited, so the constructor returns before loading finishes and PlateTemplates
            // stays null until it does.
            SetPlateTemplatesAsync();
        }

        public IList<PlateTemplate> PlateTemplates { get; private set; }

        public PlateTemplate SelectedPlateTemplate { get; set; }

        public async Task SetPlateTemplates()
        {
            await SetPlateTemplatesAsync();
        }

        internal async Task SetPlateTemplatesAsync()
        {
            // Predefined templates come first, then fewer wells, then name; a predefined 384-well
            // template precedes a custom 96-well one.
            var plateTemplates = (await _facade.GetPlateTemplates())
                .OrderBy(t => t.Type == PlateTemplateType.Predefined ? 0 : 1)
                .ThenBy(t => t.WellCount)
                .ThenBy(t => t.Name)
                .ToList();

            // The property gets a new collection instance, so the notification below is what tells
            // bindings to pick it up.
            PlateTemplates = new System.Collections.ObjectModel.ObservableCollection<PlateTemplate>(plateTemplates);
            OnPropertyChanged(() => PlateTemplates);
        }
    }
}

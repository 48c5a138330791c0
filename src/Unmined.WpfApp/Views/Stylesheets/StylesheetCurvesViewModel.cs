/*
 * Holds the stylesheet and four Can- flags for the curve list; by the Caliburn.Micro naming
 * convention each flag guards the action method of the same name, so CanDeleteItems enables or
 * disables DeleteItems in the bound view. Unlike the colors list, this is a plain Screen and
 * builds no collection view on initialization.
 */
using Caliburn.Micro;
using Unmined.Core.Stylesheets;

namespace Unmined.WpfApp.Views.Stylesheets
{
    public class StylesheetCurvesViewModel : Screen
    {
        bool _canCopyItems;
        bool _canCreateItem;
        bool _canDeleteItems;
        bool _canPasteItems;
        ITerrainStylesheet _stylesheet;

        /// <summary>
        /// Each flag setter returns early on an unchanged value, so bound controls are only told to
        /// re-check availability on a real change.
        /// </summary>
        public bool CanCopyItems
        {
            get { return _canCopyItems; }
            set
            {
                if (value.Equals(_canCopyItems)) return;
                _canCopyItems = value;
                NotifyOfPropertyChange(() => CanCopyItems);
            }
        }

        public bool CanCreateItem
        {
            get { return _canCreateItem; }
            set
            {
                if (value.Equals(_canCreateItem)) return;
                _canCreateItem = value;
                NotifyOfPropertyChange(() => CanCreateItem);
            }
        }

        public bool CanDeleteItems
        {
            get { return _canDeleteItems; }
            set
            {
                if (value.Equals(_canDeleteItems)) return;
                _canDeleteItems = value;
                NotifyOfPropertyChange(() => CanDeleteItems);
            }
        }

        public bool CanPasteItems
        {
            get { return _canPasteItems; }
            set
            {
                if (value.Equals(_canPasteItems)) return;
                _canPasteItems = value;
                NotifyOfPropertyChange(() => CanPasteItems);
            }
        }

        /// <summary>
        /// Compared with Equals, so assigning the same stylesheet again raises no notification.
        /// </summary>
        public ITerrainStylesheet Stylesheet
        {
            get { return _stylesheet; }
            set
            {
                if (Equals(value, _stylesheet)) return;
                _stylesheet = value;
                NotifyOfPropertyChange(() => Stylesheet);
            }
        }

        public void CopyItems()
        {
        }

        public void CreateItem()
        {   
        }

        public void DeleteItems()
        {   
        }

        public void PasteItems()
        {
        }
    }
}

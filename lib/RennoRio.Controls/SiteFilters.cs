using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using RennoRio.Business;

namespace RennoRio.Controls
{
    /// <summary>
    /// Check boxes of the poker sites whose hands are used, one per site (aliases of a site share
    /// its box, which shows the first declared name; Default and BoardGameGeek are not offered).
    /// </summary>
    public class SiteFilters : UserControl
    {
        private readonly CheckList<Sites> sites;

        /// <summary>Raised when the user ticks or unticks a site.</summary>
        public event EventHandler<RoutedEventArgs> anyChange;

        /// <summary>Shows the site boxes.</summary>
        public SiteFilters()
        {
            IEnumerable<Sites> offered = typeof(Sites).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Select(f => (Sites)f.GetValue(null)).Distinct().Where(s => s != Sites.Default && s != Sites.BoardGameGeek);
            sites = new CheckList<Sites>("Sites", offered, SiteName);
            sites.Changed += (s, e) => anyChange?.Invoke(this, e);
            Content = sites;
        }

        /// <summary>
        /// The ticked site names, each followed by ';' (e.g. "Stars;FullTilt;"). Setting accepts
        /// names separated by ';', with or without the trailing one; any alias ticks its site.
        /// </summary>
        public string SelectedSites
        {
            get { return string.Concat(sites.Selected.Select(s => SiteName(s) + ";")); }
            set
            {
                List<Sites> selected = new List<Sites>();
                foreach (string name in (value ?? "").Split(';'))
                {
                    Sites site;
                    if (Enum.TryParse(name.Trim(), true, out site))
                        selected.Add(site);
                }
                sites.Selected = selected;
            }
        }

        /// <summary>The first declared name of a site's value.</summary>
        private static string SiteName(Sites site)
        {
            return typeof(Sites).GetFields(BindingFlags.Public | BindingFlags.Static).First(f => (Sites)f.GetValue(null) == site).Name;
        }
    }
}

/*
 * One menu entry: title, icons for the active and inactive states, an SVG path with its colour,
 * cell, text and stripe colours, and a target Type.
 */
using System;

namespace Velvetec.Models
{
    public class MasterPageMenuModel
    {
        public string Title { get; set; }
        public string Icon { get; set; }
        public string SvgPath { get; set; }
        public Xamarin.Forms.Color SvgColor { get; set; }
        /// <summary>
        /// Holds a Type, not an instance of it.
        /// </summary>
        public Type TargetType { get; set; }

        public Xamarin.Forms.Color CellColor { get; set; }
        public Xamarin.Forms.Color SelectedTextColor { get; set; }
        public Xamarin.Forms.Color CellStripeColor { get; set; }

        public string ActiveIcon { get; set; }
        public string NonActiveIcon { get; set; }
    }
}

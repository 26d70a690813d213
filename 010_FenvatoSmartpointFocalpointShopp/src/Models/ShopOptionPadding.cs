/*
 * Holds the widths of the option heading and detail text in a shop option line, raising
 * notifications on change. Policy mode takes 9 off both widths. SetDetailPad shrinks the detail
 * width from its initial value to make room for action links.
 */
using System.Collections.Generic;
using System.Linq;
using Fenvato.Smartpoint.Enterprise.Models;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Models
{
    public class ShopOptionPadding : BasePropertyChangedModel
    {
        private const int ReductionPolicyPaddingFactor = 9;

        private int optionHeadingPad;

        private int detailPad;

        public ShopOptionPadding(bool isPolicyEnabled)
        {
            this.OptionHeadingPad = 35;
            // InitialDetailPad is a plain property with no notification; it is the baseline that
            // SetDetailPad subtracts from.
            this.InitialDetailPad = 56;

            if (isPolicyEnabled)
            {
                this.OptionHeadingPad -= ReductionPolicyPaddingFactor;
                this.InitialDetailPad -= ReductionPolicyPaddingFactor;
            }

            // The detail width starts at the initial width: 56, or 47 with policy.
            this.DetailPad = this.InitialDetailPad;
        }

        public int OptionHeadingPad
        {
            get
            {
                return this.optionHeadingPad;
            }

            set
            {
                this.optionHeadingPad = value;
                this.OnPropertyChanged(nameof(this.OptionHeadingPad));
            }
        }

        public int InitialDetailPad { get; set; }

        public int DetailPad
        {
            get
            {
                return this.detailPad;
            }

            set
            {
                this.detailPad = value;
                this.OnPropertyChanged(nameof(this.DetailPad));
            }
        }

        /// <summary>
        /// Links "Rules" and "Book" cost 6 + 5 = 11 characters, so DetailPad becomes 56 - 11 = 45.
        /// A null or empty list leaves DetailPad at its previous value and does not reset it. Long
        /// links can drive DetailPad negative.
        /// </summary>
        public void SetDetailPad(List<string> actionLinks)
        {
            if (actionLinks != null && actionLinks.Any())
            {
                // Null and empty entries are skipped, so they take no space.
                int length = actionLinks.Where(al => !string.IsNullOrEmpty(al)).Sum(al => al.Length + 1); // Add 1 for space
                this.DetailPad = this.InitialDetailPad - length;
            }
        }
    }
}

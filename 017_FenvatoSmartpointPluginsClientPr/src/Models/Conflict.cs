namespace Fenvato.Smartpoint.Plugins.ClientProfileManager.Models
{
    using System;
    using Fenvato.Smartpoint.Enterprise.Model;
    using Fenvato.TravelData;

    /// <summary>
    /// Conlict object
    /// </summary>
    public class Conflict
    {
        /// <summary>
        /// Gets or sets IsMoved
        /// </summary>
        public bool IsMoved
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Value
        /// </summary>
        public ClientFileLine Value
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets ClientFile
        /// </summary>
        public ClientFile ClientFile
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets ConflictType
        /// </summary>
        public ProfileMoveElement ConflictType
        {
            get;
            set;
        }

        /// <summary>
        /// Gets Name
        /// </summary>
        public string Name
        {
            get
            {
                // Prefers the personal title and falls back to the business title when that is
                // null or empty; the business title may itself be null. ClientFile must be set
                // before this is read.
                if (!String.IsNullOrEmpty(this.ClientFile.PersonalTitle))
                {
                    return this.ClientFile.PersonalTitle;
                }
                else
                {
                    return this.ClientFile.BusinessTitle;
                }
            }
        }
    }
}

/*
 * Holds per-format ad request settings in a small struct and a static lookup table that is filled
 * once, when AdFormats is first used. Get looks up an entry by format; the None entry sets only
 * its format.
 */
using System.Collections.Generic;
using System.Windows;
using Fenvato.Smartpoint.Advertisement.Search;
using Fenvato.TravelData.Advertisement;

namespace Fenvato.Smartpoint.Advertisement
{
    /// <summary>
    /// Data bag for ad format info
    /// </summary>
    public struct AdFormatInfo
    {
        public AdFormat Format { get; set; }
        public string ParamStyle { get; set; }
        public string AdSize { get; set; }
        /// <summary>
        /// Not nullable, so the None entry, which never sets it, carries the enum's zero value.
        /// </summary>
        public RequestTypeValue RequestType { get; set; }
        /// <summary>
        /// Nullable so an entry can leave the transaction type unset, as the None entry does.
        /// </summary>
        public TransTypeValue? TransType { get; set; }
    }

    /// <summary>
    /// Provides access to AdFormatInfo resources.
    /// </summary>
    public static class AdFormats
    {
        private  static readonly List<AdFormatInfo> _formats;

        static AdFormats()
        {
            _formats = new List<AdFormatInfo>();
            _formats.Add(new AdFormatInfo
            {
                Format = AdFormat.None,
            });
            _formats.Add(new AdFormatInfo
            {
                Format = AdFormat.Teaser,
                ParamStyle = (SystemParameters.PrimaryScreenWidth >= 1024) ? "AG2" : "AG1",
                AdSize = "180x150",
                RequestType = RequestTypeValue.Search,
                TransType = TransTypeValue.Sell,
            });
            _formats.Add(new AdFormatInfo
            {
                Format = AdFormat.Landing,
                ParamStyle = "AG1",
                AdSize = "336x280",
                RequestType = RequestTypeValue.Search,
                TransType = TransTypeValue.Sell,
            });

        }

        /// <summary>
        /// Return an AdFormatInfo for a particular format.
        /// </summary>
        /// <param name="format"></param>
        /// <returns></returns>
        public static AdFormatInfo Get(AdFormat format)
        {
            // Because AdFormatInfo is a struct, a format with no entry yields a default value:
            // null strings and TransType, and zero for both enums.
            return _formats.Find(info => info.Format == format);
        }

        
    }
}

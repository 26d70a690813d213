using System;
using System.Globalization;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Fenvato.TravelData;
using Fenvato.TravelData.ContentBroker.Models;
using Fenvato.Smartpoint.Enterprise.Helpers;
using System.Linq;
using System.IO;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.Extensions
{
	/// <summary>
	/// FocalPoint Shopping ExtensionMethods container to add new functionality to Enterprise Product
	/// </summary>
	public static class ExtensionMethods
	{
		/// <summary>
		/// An extensions metod that will return a XmlNode based on the XElement that it receives
		/// </summary>
		/// <param name="element">XElement to convers into a XmlNode</param>
		/// <returns>A XmlNode representation of the XElement</returns>
		public static XmlNode GetXmlNode(this XElement element)
		{
			// The XElement is loaded as the root of a new document, and the document itself is
			// returned as the node.
			var xmlDoc = new XmlDocument();
			using (var xmlReader = element.CreateReader())
			{
				xmlDoc.Load(xmlReader);
			}
			return xmlDoc;
		}

		/// <summary>
		/// An extensions method that will return a XmlNavigable object converted into a XElement
		/// </summary>
		/// <param name="obj">The object</param>
		/// <returns>A XElement representation</returns>
		public static XElement ConvertToXElement(this IXPathNavigable obj)
		{
			return XElement.Parse(obj.CreateNavigator().OuterXml);
		}

		/// <summary>
		/// Return the PTC from the given airfare object
		/// </summary>
		/// <param name="fare">the fare object</param>
		public static string DeterminePtc(this Airfare fare)
		{
			string ptc = string.Empty;
			if (!string.IsNullOrWhiteSpace(fare.SpecificPassengerTypeCode))
			{
				ptc = fare.SpecificPassengerTypeCode;
			}
			else
			{
				ptc = fare.PassengerType.ToSimpleFormat();
			}

			return ptc.ToUpper();
		}

		/// <summary>
		/// Gets the number of decimals for the double number.
		/// </summary>
		/// <param name="currentNumber">Double number to get its decimals.</param>
		/// <returns>Number of decimals for the given double number.</returns>
		public static int GetNumberOfDecimals(this double currentNumber)
		{
			// The invariant culture makes '.' the decimal separator; values printed in exponent
			// form may split wrongly.
			var parsedCurrentNumber = currentNumber.ToString(CultureInfo.InvariantCulture).Split('.');
			
			if (parsedCurrentNumber.Length == 2)
			{
				// A fraction of only zeros counts as no decimals.
				if (parsedCurrentNumber[1].Equals("0") || 
					parsedCurrentNumber[1].Equals("00") || 
					parsedCurrentNumber[1].Equals("000"))
				{
					return 0;
				}
				else
				{
					// Capped at 15 decimals.
					if (parsedCurrentNumber[1].Length > 15)
                    {
						return 15;
                    }
					return parsedCurrentNumber[1].Length;
				}
			}

			return 0;
		}

        /// <summary>
        /// Gets the path of the config file for the given product, next to the executing assembly.
        /// </summary>
        public static string GetConfigFilePath(string productName)
        {
            var configPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return Path.Combine(configPath, productName + ".config");
        }

        public static bool HasSameTokens(Airfare mainAirFare, Airfare secondaryFare)
        {
			var count = 0;
			bool evaluateResults = false;
			ExtraDataContainer extraDataMain = mainAirFare.ExtraDataContainer as ExtraDataContainer;
			ExtraDataContainer extraDataSecondary = secondaryFare.ExtraDataContainer as ExtraDataContainer;
			string mainRuleCode = string.Empty;
			string secondaryRuleCode =string.Empty;


			if ((extraDataMain != null) && (extraDataSecondary != null))
			{
				TokenAry tokensFare = extraDataMain.TokenAry;
				TokenAry tokensSecondaryFare = extraDataSecondary.TokenAry;

				// The same token object, or both null, counts as equal before any other check.
				if(tokensFare == tokensSecondaryFare)
				{
					return true;
				}

				// The first fare remark's booking class is used as the rule code; a missing remark
				// leaves it empty, so two missing remarks match.
				if ((extraDataMain != null) && (extraDataSecondary != null) && (tokensFare != null) && (tokensSecondaryFare != null))
				{
					if((extraDataMain.FareRemarkAry != null)
						&& (extraDataMain.FareRemarkAry.Any())
						&& (extraDataMain.FareRemarkAry.First() != null))
					{
						mainRuleCode = extraDataMain.FareRemarkAry.First().BookingClass;
					}

					if(((extraDataSecondary.FareRemarkAry != null)
						&& extraDataSecondary.FareRemarkAry.Any()
						&& (extraDataSecondary.FareRemarkAry.First() != null)))
					{
						secondaryRuleCode = extraDataSecondary.FareRemarkAry.First().BookingClass;
					}

					if (tokensFare.LowCostProvider.Equals(tokensSecondaryFare.LowCostProvider))
					{
						if((tokensFare.OnewayTokens != null) 
							&& (tokensSecondaryFare.OnewayTokens != null) 
							&& (tokensFare.OnewayTokens.Count > 0) 
							&& (tokensSecondaryFare.OnewayTokens.Count > 0) 
							&& (tokensFare.OnewayTokens.Equals(tokensSecondaryFare.OnewayTokens)))
						{
							count += tokensFare.OnewayTokens.Count;
						}

						if((tokensFare.ReturnTokens != null) 
							&& (tokensSecondaryFare.ReturnTokens != null) 
							&& (tokensFare.ReturnTokens.Count > 0) 
							&& (tokensSecondaryFare.ReturnTokens.Count > 0)
							&& (tokensFare.ReturnTokens.Equals(tokensSecondaryFare.ReturnTokens)))
						{
							count += tokensFare.ReturnTokens.Count;
						}

						// Low-cost tokens count only when both lists have the same length; each
						// main token found in the other list by name and value adds one.
						if((tokensFare.LowCostTokens != null)
							&& (tokensSecondaryFare.LowCostTokens != null)
							&& (tokensFare.LowCostTokens.Count == tokensSecondaryFare.LowCostTokens.Count))
						{
							foreach (LowCostProviderToken token in tokensFare.LowCostTokens)
							{
								var filter = tokensSecondaryFare.LowCostTokens.Where(t => ((t.LccTokenName.Equals(token.LccTokenName)) && (t.LccTokenValue.Equals(token.LccTokenValue))));
								if (filter.Count() > 0)
								{
									count++;
								}
							}
						}
					}
				}

				// More than three matching tokens and equal rule codes are both required;
				// otherwise false.
				if((count > 3) && (mainRuleCode == secondaryRuleCode))
                {
					evaluateResults = true;
                }
				else
                {
					evaluateResults = false;
                }
			}

			return evaluateResults;
		}
    }
}

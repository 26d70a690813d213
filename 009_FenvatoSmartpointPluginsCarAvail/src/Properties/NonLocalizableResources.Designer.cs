namespace Fenvato.Smartpoint.Plugins.CarAvailability.Module.Highlighting.Properties {
    /// <summary>
    ///   Classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis exécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class NonLocalizableResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal NonLocalizableResources() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Fenvato.Smartpoint.Plugins.CarAvailability.Module.Highlighting.Properties" +
                                    ".NonLocalizableResources", typeof(NonLocalizableResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentCulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string _DELETE_CAR_ERROR_MOST_PREFERRED_NOT_FOUND {
            get {
                return ResourceManager.GetString("_DELETE_CAR_ERROR_MOST_PREFERRED_NOT_FOUND", resourceCulture);
            }
        }
        
        public static string _DELETE_CAR_INFO_MARK_MOST_PREFERRED {
            get {
                return ResourceManager.GetString("_DELETE_CAR_INFO_MARK_MOST_PREFERRED", resourceCulture);
            }
        }
        
        public static string _DELETE_CAR_INFO_MOST_PREFERRED_MARKED {
            get {
                return ResourceManager.GetString("_DELETE_CAR_INFO_MOST_PREFERRED_MARKED", resourceCulture);
            }
        }
        
        public static string MODULE {
            get {
                return ResourceManager.GetString("MODULE", resourceCulture);
            }
        }
        
        public static string TRACING_HEADER {
            get {
                return ResourceManager.GetString("TRACING_HEADER", resourceCulture);
            }
        }
    }
}

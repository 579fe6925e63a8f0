namespace ChartFX.WinForms.Properties {
    /// <summary>
    ///   Ressourcdepartment til binding med stærkt typede ressourcer.
    /// </summary>
    // Denne klasse blev automatisk genereret af klassen StronglyTypedResourceBuilder
    // via et værktøj såsom ResGen eller Visual Studio.
    // For at føje eller fjerne et medlem skal du redigere din .ResX-fil og derefter gengenerere denne klasse
    // med ResGen eller Visual Studio.
    // For eksempel: Brug den kommandolinjemæssige 'ResGen -str projektmappens standardnavnerum.ressourcedepartmentnavn'
    // eller Visual Studio.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class ImageResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ImageResources() {
        }
        
        /// <summary>
        ///   Returnerer den cachelagrede ResourceManager-forekomst, der bruges af denne klasse.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManagerInstance {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ChartFX.WinForms.Properties.a", typeof(ImageResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Returnerer den kultur, der bruges til alle ressourceopslag i denne klasse.
        /// </summary>
        internal static global::System.Globalization.CultureInfo GetCulture() {
            return resourceCulture;
        }
        
        /// <summary>
        ///   Tilsidesætter CurrentUICulture-egenskaben for den aktuelle tråd for alle
        ///   ressourceopslag, der bruger denne stærkt indtastede ressourceklasse.
        /// </summary>
        internal static void SetCulture(global::System.Globalization.CultureInfo value) {
            resourceCulture = value;
        }
        
        /// <summary>
        ///   Slå en System.Drawing.Bitmap op svarende til et billede af typen System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap AscendingDescendingBitmap {
            get {
                object obj = ResourceManagerInstance.GetObject("AscendingDescending", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ser efter en lokaliseret streng.
        /// </summary>
        internal static string WizardConfigString {
            get {
                return ResourceManagerInstance.GetString("ChartFX_Wizard_Config", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Slå en System.Drawing.Bitmap op svarende til et billede af typen System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap DataFieldTypeBitmap {
            get {
                object obj = ResourceManagerInstance.GetObject("DataFieldType", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Slå en System.Drawing.Bitmap op svarende til et billede af typen System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap FontStyleBitmap {
            get {
                object obj = ResourceManagerInstance.GetObject("fontstyle", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Slå en System.Drawing.Bitmap op svarende til et billede af typen System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap GalleryStripBitmap {
            get {
                object obj = ResourceManagerInstance.GetObject("GalleryStrip", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Slå en System.Drawing.Bitmap op svarende til et billede af typen System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap GridLinesPresetsBitmap {
            get {
                object obj = ResourceManagerInstance.GetObject("GridLinesPresets", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Slå en System.Drawing.Bitmap op svarende til et billede af typen System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap GridLineStylesBitmap {
            get {
                object obj = ResourceManagerInstance.GetObject("GridLineStyles", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Slå en System.Drawing.Bitmap op svarende til et billede af typen System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap GridLineThicknessBitmap {
            get {
                object obj = ResourceManagerInstance.GetObject("GridLineThickness", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Slå en System.Drawing.Bitmap op svarende til et billede af typen System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ImageListButtonBitmap {
            get {
                object obj = ResourceManagerInstance.GetObject("ImageListButton", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Slå en System.Drawing.Bitmap op svarende til et billede af typen System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RedXButtonBitmap {
            get {
                object obj = ResourceManagerInstance.GetObject("redXButton", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Slå en System.Drawing.Bitmap op svarende til et billede af typen System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RotateControlBackgroundBitmap {
            get {
                object obj = ResourceManagerInstance.GetObject("RotateControlBackgroundImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Slå en System.Drawing.Bitmap op svarende til et billede af typen System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ScrollUpDownBitmap {
            get {
                object obj = ResourceManagerInstance.GetObject("ScrollUpDown", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Slå en System.Drawing.Bitmap op svarende til et billede af typen System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SliderBarBitmap {
            get {
                object obj = ResourceManagerInstance.GetObject("slider_bar", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Slå en System.Drawing.Bitmap op svarende til et billede af typen System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SliderIconStripBitmap {
            get {
                object obj = ResourceManagerInstance.GetObject("SliderIconStrip", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Slå en System.Drawing.Bitmap op svarende til et billede af typen System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap TextOrientationBitmap {
            get {
                object obj = ResourceManagerInstance.GetObject("TextOrientation", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Slå en System.Drawing.Bitmap op svarende til et billede af typen System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap UpDownArrowsBitmap {
            get {
                object obj = ResourceManagerInstance.GetObject("updownarrows", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}

namespace Solvelin.Ace.UI.Properties {
    /// <summary>
    ///   מחלקה בעלת טיפוס חוזק, למשאבים מקומיזים שמטרתה לחפש מחרוזות וכוי.
    /// </summary>
    // מחלקה זו נוצרה באופן אוטומטי על ידי מחלקת StronglyTypedResourceBuilder
    // שורה חדשה באופן אוטומטי, על ידי שינוי קובץ ה- ERESX או על ידי הפעלת מחדש
    // ResGen עם אפשרות ‎/str או יצירת פרויקט VS מחדש.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Heb {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Heb() {
        }
        
        /// <summary>
        ///   מחזיר את מופע ResourceManager הנשמר במטמון על ידי מחלקה זו.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Solvelin.Ace.UI.Properties.Heb", typeof(Heb).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   שינוי מאפיין המשתמש הנוכחי של שרשור עבור כל הבקשות למשאב תוך שימוש במחלקת טיפוס חוזק זו.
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
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- Sends an e-mail to the Notification service using an SMTP server..
        /// </summary>
        public static string AlertActionDescription {
            get {
                return ResourceManager.GetString("AlertActionDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- אלפביתי.
        /// </summary>
        public static string Alphabetical {
            get {
                return ResourceManager.GetString("Alphabetical", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- תת-קטגוריה.
        /// </summary>
        public static string Categorized {
            get {
                return ResourceManager.GetString("Categorized", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- למטה.
        /// </summary>
        public static string Down {
            get {
                return ResourceManager.GetString("Down", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- שדה.
        /// </summary>
        public static string Field {
            get {
                return ResourceManager.GetString("Field", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- תת שדות.
        /// </summary>
        public static string FieldNodes {
            get {
                return ResourceManager.GetString("FieldNodes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- אזעקות.
        /// </summary>
        public static string MessageTypeAlert {
            get {
                return ResourceManager.GetString("MessageTypeAlert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- שגיאות.
        /// </summary>
        public static string MessageTypeErrors {
            get {
                return ResourceManager.GetString("MessageTypeErrors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- מידע.
        /// </summary>
        public static string MessageTypeInfo {
            get {
                return ResourceManager.GetString("MessageTypeInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- מידע.
        /// </summary>
        public static string MessageTypeInfoDescription {
            get {
                return ResourceManager.GetString("MessageTypeInfoDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- דפי מידע.
        /// </summary>
        public static string MessageTypeInfoPages {
            get {
                return ResourceManager.GetString("MessageTypeInfoPages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- דפי מידע.
        /// </summary>
        public static string MessageTypeInfoPagesDescription {
            get {
                return ResourceManager.GetString("MessageTypeInfoPagesDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- חדשות.
        /// </summary>
        public static string MessageTypeNews {
            get {
                return ResourceManager.GetString("MessageTypeNews", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- כללי.
        /// </summary>
        public static string MessageTypeNone {
            get {
                return ResourceManager.GetString("MessageTypeNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- אזהרות.
        /// </summary>
        public static string MessageTypeWarnings {
            get {
                return ResourceManager.GetString("MessageTypeWarnings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- שלילי.
        /// </summary>
        public static string Negative {
            get {
                return ResourceManager.GetString("Negative", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- (ללא).
        /// </summary>
        public static string NoValue {
            get {
                return ResourceManager.GetString("NoValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- חיובי.
        /// </summary>
        public static string Positive {
            get {
                return ResourceManager.GetString("Positive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- Plays a sound from the specified .wav file when alert situation occurs..
        /// </summary>
        public static string SoundAlertActionDescription {
            get {
                return ResourceManager.GetString("SoundAlertActionDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- הכי מטה.
        /// </summary>
        public static string StrongDown {
            get {
                return ResourceManager.GetString("StrongDown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- הכי מעלה.
        /// </summary>
        public static string StrongUp {
            get {
                return ResourceManager.GetString("StrongUp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- סגנונות.
        /// </summary>
        public static string Styles {
            get {
                return ResourceManager.GetString("Styles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- תת צמתים.
        /// </summary>
        public static string SubNodes {
            get {
                return ResourceManager.GetString("SubNodes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- סמל.
        /// </summary>
        public static string ToolStripItemDisplayStyleImage {
            get {
                return ResourceManager.GetString("ToolStripItemDisplayStyleImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- סמל וטקסט.
        /// </summary>
        public static string ToolStripItemDisplayStyleImageAndText {
            get {
                return ResourceManager.GetString("ToolStripItemDisplayStyleImageAndText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- (ללא).
        /// </summary>
        public static string ToolStripItemDisplayStyleNone {
            get {
                return ResourceManager.GetString("ToolStripItemDisplayStyleNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- טקסט.
        /// </summary>
        public static string ToolStripItemDisplayStyleText {
            get {
                return ResourceManager.GetString("ToolStripItemDisplayStyleText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- למעלה.
        /// </summary>
        public static string Up {
            get {
                return ResourceManager.GetString("Up", resourceCulture);
            }
        }
        
        /// <summary>
        ///   מחפש מחרוזת מתורגמת דומה ל- 0.
        /// </summary>
        public static string Zero {
            get {
                return ResourceManager.GetString("Zero", resourceCulture);
            }
        }
    }
}

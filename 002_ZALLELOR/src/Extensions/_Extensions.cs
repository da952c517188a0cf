/*
 * Attributes for enum fields, at most one of each per field since AllowMultiple is false, attach
 * extra data that reflection can read back from an enum member. EnumExtendedText yields either a
 * fixed text or a resource string looked up on every read of ExtendedText. EnumExtendedValue and
 * EnumSerialisationValue each hold one integer, given directly or taken from another enum member
 * through EnumHelpers.Value. All three derive from DescriptionAttribute, yet their constructors
 * set only their own fields.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Resources;

namespace ZALLELOR.Extensions
{
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    public sealed class EnumExtendedText: System.ComponentModel.DescriptionAttribute
    {
        /// <summary>
        /// Der erweiterten Bezeichnung für den Enum
        /// </summary>
        public string ExtendedText
        {
            get
            {
                // Which constructor ran decides the branch: the resource constructor sets
                // mResourceManager and leaves mExtendedText null, the text constructor does the
                // reverse.
                if (mResourceManager != null)
                {
                    string szText = mResourceManager.GetString(mResourceKey);
                    if (!string.IsNullOrWhiteSpace(szText))
                    {
                        return szText;
                    } else
                    {
                        // A missing, empty or whitespace-only resource entry returns the key in
                        // double brackets, e.g. key "Colors.Red" gives "[[Colors.Red]]".
                        return string.Format("[[{0}]]", mResourceKey);
                    }
                } else
                {
                    return mExtendedText;
                }
            }
        }

        private string mExtendedText;
        private ResourceManager mResourceManager;
        private string mResourceKey;

        //
        // szExtendedText
        //   Der Text
        //
        public EnumExtendedText(string szExtendedText)
        {
            // The resource fields stay null, so ExtendedText returns this text exactly as given.
            mExtendedText = szExtendedText;
        }

        /// <summary>
        /// Erzeugt ein Attribut für einen erweiterte Text
        /// </summary>
        /// <param name="szResourceString">
        /// Der Bezeichner (Meist Qualifiziert mit der Unique-Id Typenname.EnumName)
        /// </param>
        /// <param name="tResourceType">
        /// Die Ressource-Datei die für den EnumText verwendet werden soll
        /// </param>
        public EnumExtendedText(string szResourceString, Type tResourceType)
        {
            // Only the manager is created here; the string is fetched on each read of
            // ExtendedText, using the current UI culture.
            mResourceManager = new ResourceManager(tResourceType);
            mResourceKey = szResourceString;
        }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    public sealed class EnumExtendedValue : DescriptionAttribute
    {
        /// <summary>
        /// Der erweiterte Wert für den Enum
        /// </summary>
        public int ExtendedValue
        {
            get
            {
                return mExtendedValue;
            }
        }

        private int mExtendedValue;
        //
        // nExtendedValue
        //   Der Wert
        //
        public EnumExtendedValue(int nExtendedValue)
        {
            mExtendedValue = nExtendedValue;
        }

        //
        // eExtendedEnum
        //   Der Wert
        //
        public EnumExtendedValue(object eExtendedEnum)
        {
            // Any boxed enum member passes; other objects throw, and a null argument fails earlier
            // with a NullReferenceException from GetType.
            if (!eExtendedEnum.GetType().IsEnum)
            {
                throw new ArgumentException("Type must be an Enum.");
            }

            mExtendedValue = ZALLELOR.Extensions.EnumHelpers.Value((Enum)eExtendedEnum);
        }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    public sealed class EnumSerialisationValue : DescriptionAttribute
    {
        /// <summary>
        /// Der erweiterte Wert für den Enum
        /// </summary>
        public int SerialisationValue
        {
            get
            {
                return mSerialisationValue;
            }
        }

        private int mSerialisationValue;
        //
        // nSerialisationValue
        //   Der Wert
        //
        public EnumSerialisationValue(int nSerialisationValue)
        {
            mSerialisationValue = nSerialisationValue;
        }

        //
        // eSerialisationEnum
        //   Der Wert
        //
        public EnumSerialisationValue(object eSerialisationEnum)
        {
            // Same check as in EnumExtendedValue: non-enum objects throw ArgumentException before
            // any value is stored.
            if (!eSerialisationEnum.GetType().IsEnum)
            {
                throw new ArgumentException("Type must be an Enum.");
            }

            mSerialisationValue = ZALLELOR.Extensions.EnumHelpers.Value((Enum)eSerialisationEnum);
        }
    }
}

namespace LANGMNGR
{
    namespace MULTILANGSTRINGS
    {
        /// <summary>
        /// Internal representation of all enumerated string tags that can be translated.
        /// The tags are grouped by module; each tag's value equals its name.
        /// </summary>
        public static class LANGSTRROOT
        {
            /// <summary> Module ERRORS </summary>
            public static class ERRORS
            {
                /// <summary>ERR_STR00001</summary>
                public static readonly string ERR_STR00001 = "ERR_STR00001";
                /// <summary>ERR_STR00002</summary>
                public static readonly string ERR_STR00002 = "ERR_STR00002";
                /// <summary>ERR_STR00003</summary>
                public static readonly string ERR_STR00003 = "ERR_STR00003";
                /// <summary>ERR_STR00006</summary>
                public static readonly string ERR_STR00006 = "ERR_STR00006";
            }

            /// <summary> Module RIBBON </summary>
            public static class RIBBON
            {
                /// <summary>RIB_STR00001</summary>
                public static readonly string RIB_STR00001 = "RIB_STR00001";
                /// <summary>RIB_STR00002</summary>
                public static readonly string RIB_STR00002 = "RIB_STR00002";
                /// <summary>RIB_STR00003</summary>
                public static readonly string RIB_STR00003 = "RIB_STR00003";
                /// <summary>RIB_STR00004</summary>
                public static readonly string RIB_STR00004 = "RIB_STR00004";
                /// <summary>RIB_STR00005</summary>
                public static readonly string RIB_STR00005 = "RIB_STR00005";
                /// <summary>RIB_STR00006</summary>
                public static readonly string RIB_STR00006 = "RIB_STR00006";
                /// <summary>RIB_STR00007</summary>
                public static readonly string RIB_STR00007 = "RIB_STR00007";
                /// <summary>RIB_STR00008</summary>
                public static readonly string RIB_STR00008 = "RIB_STR00008";
                /// <summary>RIB_STR00009</summary>
                public static readonly string RIB_STR00009 = "RIB_STR00009";
                /// <summary>RIB_STR00010</summary>
                public static readonly string RIB_STR00010 = "RIB_STR00010";
                /// <summary>RIB_STR00011</summary>
                public static readonly string RIB_STR00011 = "RIB_STR00011";
                /// <summary>RIB_STR00012</summary>
                public static readonly string RIB_STR00012 = "RIB_STR00012";
                /// <summary>RIB_STR00013</summary>
                public static readonly string RIB_STR00013 = "RIB_STR00013";
                /// <summary>RIB_STR00014</summary>
                public static readonly string RIB_STR00014 = "RIB_STR00014";
                /// <summary>RIB_STR00015</summary>
                public static readonly string RIB_STR00015 = "RIB_STR00015";
                /// <summary>RIB_STR00016</summary>
                public static readonly string RIB_STR00016 = "RIB_STR00016";
                /// <summary>RIB_STR00017</summary>
                public static readonly string RIB_STR00017 = "RIB_STR00017";
                /// <summary>RIB_STR00018</summary>
                public static readonly string RIB_STR00018 = "RIB_STR00018";
                /// <summary>RIB_STR00019</summary>
                public static readonly string RIB_STR00019 = "RIB_STR00019";
                /// <summary>RIB_STR00020</summary>
                public static readonly string RIB_STR00020 = "RIB_STR00020";
                /// <summary>RIB_STR00021</summary>
                public static readonly string RIB_STR00021 = "RIB_STR00021";
                /// <summary>RIB_STR00022</summary>
                public static readonly string RIB_STR00022 = "RIB_STR00022";
                /// <summary>RIB_STR00023</summary>
                public static readonly string RIB_STR00023 = "RIB_STR00023";
                /// <summary>RIB_STR00024</summary>
                public static readonly string RIB_STR00024 = "RIB_STR00024";
                /// <summary>RIB_STR00025</summary>
                public static readonly string RIB_STR00025 = "RIB_STR00025";
                /// <summary>RIB_STR00026</summary>
                public static readonly string RIB_STR00026 = "RIB_STR00026";
                /// <summary>RIB_STR00027</summary>
                public static readonly string RIB_STR00027 = "RIB_STR00027";
                /// <summary>RIB_STR00028</summary>
                public static readonly string RIB_STR00028 = "RIB_STR00028";
                /// <summary>RIB_STR00029</summary>
                public static readonly string RIB_STR00029 = "RIB_STR00029";
                /// <summary>RIB_STR00030</summary>
                public static readonly string RIB_STR00030 = "RIB_STR00030";
                /// <summary>RIB_STR00031</summary>
                public static readonly string RIB_STR00031 = "RIB_STR00031";
                /// <summary>RIB_STR00032</summary>
                public static readonly string RIB_STR00032 = "RIB_STR00032";
                /// <summary>RIB_STR00033</summary>
                public static readonly string RIB_STR00033 = "RIB_STR00033";
                /// <summary>RIB_STR00034</summary>
                public static readonly string RIB_STR00034 = "RIB_STR00034";
                /// <summary>RIB_STR00035</summary>
                public static readonly string RIB_STR00035 = "RIB_STR00035";
                /// <summary>RIB_STR00036</summary>
                public static readonly string RIB_STR00036 = "RIB_STR00036";
                /// <summary>RIB_STR00037</summary>
                public static readonly string RIB_STR00037 = "RIB_STR00037";
                /// <summary>RIB_STR00038</summary>
                public static readonly string RIB_STR00038 = "RIB_STR00038";
                /// <summary>RIB_STR00039</summary>
                public static readonly string RIB_STR00039 = "RIB_STR00039";
                /// <summary>RIB_STR00040</summary>
                public static readonly string RIB_STR00040 = "RIB_STR00040";
                /// <summary>RIB_STR00041</summary>
                public static readonly string RIB_STR00041 = "RIB_STR00041";
                /// <summary>RIB_STR00042</summary>
                public static readonly string RIB_STR00042 = "RIB_STR00042";
                /// <summary>RIB_STR00043</summary>
                public static readonly string RIB_STR00043 = "RIB_STR00043";
                /// <summary>RIB_STR00044</summary>
                public static readonly string RIB_STR00044 = "RIB_STR00044";
                /// <summary>RIB_STR00045</summary>
                public static readonly string RIB_STR00045 = "RIB_STR00045";
                /// <summary>RIB_STR00046</summary>
                public static readonly string RIB_STR00046 = "RIB_STR00046";
                /// <summary>RIB_STR00047</summary>
                public static readonly string RIB_STR00047 = "RIB_STR00047";
                /// <summary>RIB_STR00048</summary>
                public static readonly string RIB_STR00048 = "RIB_STR00048";
                /// <summary>RIB_STR00049</summary>
                public static readonly string RIB_STR00049 = "RIB_STR00049";
                /// <summary>RIB_STR00050</summary>
                public static readonly string RIB_STR00050 = "RIB_STR00050";
                /// <summary>RIB_STR00051</summary>
                public static readonly string RIB_STR00051 = "RIB_STR00051";
                /// <summary>RIB_STR00052</summary>
                public static readonly string RIB_STR00052 = "RIB_STR00052";
                /// <summary>RIB_STR00053</summary>
                public static readonly string RIB_STR00053 = "RIB_STR00053";
                /// <summary>RIB_STR00054</summary>
                public static readonly string RIB_STR00054 = "RIB_STR00054";
                /// <summary>RIB_STR00055</summary>
                public static readonly string RIB_STR00055 = "RIB_STR00055";
                /// <summary>RIB_STR00056</summary>
                public static readonly string RIB_STR00056 = "RIB_STR00056";
                /// <summary>RIB_STR00057</summary>
                public static readonly string RIB_STR00057 = "RIB_STR00057";
                /// <summary>RIB_STR00058</summary>
                public static readonly string RIB_STR00058 = "RIB_STR00058";
                /// <summary>RIB_STR00059</summary>
                public static readonly string RIB_STR00059 = "RIB_STR00059";
                /// <summary>RIB_STR00060</summary>
                public static readonly string RIB_STR00060 = "RIB_STR00060";
                /// <summary>RIB_STR00061</summary>
                public static readonly string RIB_STR00061 = "RIB_STR00061";
                /// <summary>RIB_STR00062</summary>
                public static readonly string RIB_STR00062 = "RIB_STR00062";
                /// <summary>RIB_STR00063</summary>
                public static readonly string RIB_STR00063 = "RIB_STR00063";
                /// <summary>RIB_STR00064</summary>
                public static readonly string RIB_STR00064 = "RIB_STR00064";
                /// <summary>RIB_STR00065</summary>
                public static readonly string RIB_STR00065 = "RIB_STR00065";
                /// <summary>RIB_STR00066</summary>
                public static readonly string RIB_STR00066 = "RIB_STR00066";
                /// <summary>RIB_STR00067</summary>
                public static readonly string RIB_STR00067 = "RIB_STR00067";
                /// <summary>RIB_STR00068</summary>
                public static readonly string RIB_STR00068 = "RIB_STR00068";
                /// <summary>RIB_STR00069</summary>
                public static readonly string RIB_STR00069 = "RIB_STR00069";
                /// <summary>RIB_STR00070</summary>
                public static readonly string RIB_STR00070 = "RIB_STR00070";
            }

            /// <summary> Module MESSAGES </summary>
            public static class MESSAGES
            {
                /// <summary>MSG_STR00001</summary>
                public static readonly string MSG_STR00001 = "MSG_STR00001";
                /// <summary>MSG_STR00002</summary>
                public static readonly string MSG_STR00002 = "MSG_STR00002";
                /// <summary>MSG_STR00003</summary>
                public static readonly string MSG_STR00003 = "MSG_STR00003";
                /// <summary>MSG_STR00004</summary>
                public static readonly string MSG_STR00004 = "MSG_STR00004";
                /// <summary>MSG_STR00005</summary>
                public static readonly string MSG_STR00005 = "MSG_STR00005";
                /// <summary>MSG_STR00006</summary>
                public static readonly string MSG_STR00006 = "MSG_STR00006";
                /// <summary>MSG_STR00007</summary>
                public static readonly string MSG_STR00007 = "MSG_STR00007";
                /// <summary>MSG_STR00008</summary>
                public static readonly string MSG_STR00008 = "MSG_STR00008";
                /// <summary>MSG_STR00009</summary>
                public static readonly string MSG_STR00009 = "MSG_STR00009";
                /// <summary>MSG_STR00010</summary>
                public static readonly string MSG_STR00010 = "MSG_STR00010";
                /// <summary>MSG_STR00011</summary>
                public static readonly string MSG_STR00011 = "MSG_STR00011";
                /// <summary>MSG_STR00012</summary>
                public static readonly string MSG_STR00012 = "MSG_STR00012";
                /// <summary>MSG_STR00013</summary>
                public static readonly string MSG_STR00013 = "MSG_STR00013";
                /// <summary>MSG_STR00014</summary>
                public static readonly string MSG_STR00014 = "MSG_STR00014";
                /// <summary>MSG_STR00015</summary>
                public static readonly string MSG_STR00015 = "MSG_STR00015";
                /// <summary>MSG_STR00016</summary>
                public static readonly string MSG_STR00016 = "MSG_STR00016";
                /// <summary>MSG_STR00017</summary>
                public static readonly string MSG_STR00017 = "MSG_STR00017";
                /// <summary>MSG_STR00018</summary>
                public static readonly string MSG_STR00018 = "MSG_STR00018";
                /// <summary>MSG_STR00019</summary>
                public static readonly string MSG_STR00019 = "MSG_STR00019";
                /// <summary>MSG_STR00020</summary>
                public static readonly string MSG_STR00020 = "MSG_STR00020";
                /// <summary>MSG_STR00021</summary>
                public static readonly string MSG_STR00021 = "MSG_STR00021";
                /// <summary>MSG_STR00022</summary>
                public static readonly string MSG_STR00022 = "MSG_STR00022";
                /// <summary>MSG_KONSTFAHRT</summary>
                public static readonly string MSG_KONSTFAHRT = "MSG_KONSTFAHRT";
                /// <summary>MSG_BESCHLVERZ</summary>
                public static readonly string MSG_BESCHLVERZ = "MSG_BESCHLVERZ";
                /// <summary>MSG_RECHTSBOGEN</summary>
                public static readonly string MSG_RECHTSBOGEN = "MSG_RECHTSBOGEN";
                /// <summary>MSG_LINKSBOGEN</summary>
                public static readonly string MSG_LINKSBOGEN = "MSG_LINKSBOGEN";
                /// <summary>MSG_GERADEFAHRT</summary>
                public static readonly string MSG_GERADEFAHRT = "MSG_GERADEFAHRT";
                /// <summary>MSG_ANSTOSS</summary>
                public static readonly string MSG_ANSTOSS = "MSG_ANSTOSS";
                /// <summary>MSG_LEICHT</summary>
                public static readonly string MSG_LEICHT = "MSG_LEICHT";
                /// <summary>MSG_SCHWER</summary>
                public static readonly string MSG_SCHWER = "MSG_SCHWER";
                /// <summary>MSG_VON_VORNE</summary>
                public static readonly string MSG_VON_VORNE = "MSG_VON_VORNE";
                /// <summary>MSG_VON_HINTEN</summary>
                public static readonly string MSG_VON_HINTEN = "MSG_VON_HINTEN";
                /// <summary>MSG_VON_RECHTS</summary>
                public static readonly string MSG_VON_RECHTS = "MSG_VON_RECHTS";
                /// <summary>MSG_VON_LINKS</summary>
                public static readonly string MSG_VON_LINKS = "MSG_VON_LINKS";

                /// <summary>MSG_CLEAR_MAP_TILES</summary>
                public static readonly string MSG_CLEAR_MAP_TILES = "MSG_CLEAR_MAP_TILES";
            }

            /// <summary> Module MISC </summary>
            public static class MISC
            {
                /// <summary>MISC_STR00001  </summary>
                public static readonly string MISC_STR00001 = "MISC_STR00001";
                /// <summary>MISC_STR00002  </summary>
                public static readonly string MISC_STR00002 = "MISC_STR00002";
                /// <summary>MISC_STR00003  </summary>
                public static readonly string MISC_STR00003 = "MISC_STR00003";
                /// <summary>MISC_STR00004  </summary>
                public static readonly string MISC_STR00004 = "MISC_STR00004";
                /// <summary>MISC_STR00005  </summary>
                public static readonly string MISC_STR00005 = "MISC_STR00005";
                /// <summary>MISC_STR00006  </summary>
                public static readonly string MISC_STR00006 = "MISC_STR00006";
                /// <summary>MISC_STR00007  </summary>
                public static readonly string MISC_STR00007 = "MISC_STR00007";
                /// <summary>MISC_STR00008  </summary>
                public static readonly string MISC_STR00008 = "MISC_STR00008";
                /// <summary>MISC_STR00009  </summary>
                public static readonly string MISC_STR00009 = "MISC_STR00009";
                /// <summary>MISC_STR00010  </summary>
                public static readonly string MISC_STR00010 = "MISC_STR00010";
                /// <summary>MISC_STR00011  </summary>
                public static readonly string MISC_STR00011 = "MISC_STR00011";
                /// <summary>MISC_STR00012  </summary>
                public static readonly string MISC_STR00012 = "MISC_STR00012";
                /// <summary>MISC_STR00013  </summary>
                public static readonly string MISC_STR00013 = "MISC_STR00013";
                /// <summary>MISC_STR00014  </summary>
                public static readonly string MISC_STR00014 = "MISC_STR00014";
                /// <summary>MISC_STR00015  </summary>
                public static readonly string MISC_STR00015 = "MISC_STR00015";
                /// <summary>MISC_STR00016  </summary>
                public static readonly string MISC_STR00016 = "MISC_STR00016";
                /// <summary>MISC_STR00017  </summary>
                public static readonly string MISC_STR00017 = "MISC_STR00017";
                /// <summary>MISC_STR00018  </summary>
                public static readonly string MISC_STR00018 = "MISC_STR00018";
                /// <summary>MISC_STR00019  </summary>
                public static readonly string MISC_STR00019 = "MISC_STR00019";
                /// <summary>MISC_STR00020  </summary>
                public static readonly string MISC_STR00020 = "MISC_STR00020";
                /// <summary>MISC_STR00021  </summary>
                public static readonly string MISC_STR00021 = "MISC_STR00021";
                /// <summary>MISC_STR00022  </summary>
                public static readonly string MISC_STR00022 = "MISC_STR00022";
                /// <summary>MISC_STR00023  </summary>
                public static readonly string MISC_STR00023 = "MISC_STR00023";
                /// <summary>MISC_STR00024  </summary>
                public static readonly string MISC_STR00024 = "MISC_STR00024";
                /// <summary>MISC_STR00025  </summary>
                public static readonly string MISC_STR00025 = "MISC_STR00025";
                /// <summary>MISC_STR00026  </summary>
                public static readonly string MISC_STR00026 = "MISC_STR00026";
                /// <summary>MISC_STR00027  </summary>
                public static readonly string MISC_STR00027 = "MISC_STR00027";
                /// <summary>MISC_STR00028  </summary>
                public static readonly string MISC_STR00028 = "MISC_STR00028";
                /// <summary>MISC_STR00029  </summary>
                public static readonly string MISC_STR00029 = "MISC_STR00029";
                /// <summary>MISC_STR00030  </summary>
                public static readonly string MISC_STR00030 = "MISC_STR00030";
                /// <summary>MISC_STR00031  </summary>
                public static readonly string MISC_STR00031 = "MISC_STR00031";
                /// <summary>MISC_STR00032  </summary>
                public static readonly string MISC_STR00032 = "MISC_STR00032";
                /// <summary>MISC_STR00033  </summary>
                public static readonly string MISC_STR00033 = "MISC_STR00033";
                /// <summary>MISC_STR00034  </summary>
                public static readonly string MISC_STR00034 = "MISC_STR00034";
                /// <summary>MISC_STR00035  </summary>
                public static readonly string MISC_STR00035 = "MISC_STR00035";
                /// <summary>MISC_STR00036  </summary>
                public static readonly string MISC_STR00036 = "MISC_STR00036";
                /// <summary>MISC_STR00037  </summary>
                public static readonly string MISC_STR00037 = "MISC_STR00037";
                /// <summary>MISC_STR00038  </summary>
                public static readonly string MISC_STR00038 = "MISC_STR00038";
                /// <summary>MISC_STR00039  </summary>
                public static readonly string MISC_STR00039 = "MISC_STR00039";
                /// <summary>MISC_STR00040  </summary>
                public static readonly string MISC_STR00040 = "MISC_STR00040";
                /// <summary>MISC_STR00041  </summary>
                public static readonly string MISC_STR00041 = "MISC_STR00041";
                /// <summary>MISC_STR00042</summary>
                public static readonly string MISC_STR00042 = "MISC_STR00042";
                /// <summary>MISC_STR00043</summary>
                public static readonly string MISC_STR00043 = "MISC_STR00043";
                /// <summary>MISC_STR00044</summary>
                public static readonly string MISC_STR00044 = "MISC_STR00044";
                /// <summary>MISC_STR00045</summary>
                public static readonly string MISC_STR00045 = "MISC_STR00045";
                /// <summary>MISC_STR00046</summary>
                public static readonly string MISC_STR00046 = "MISC_STR00046";
                /// <summary>MISC_STR00047</summary>
                public static readonly string MISC_STR00047 = "MISC_STR00047";
                /// <summary>MISC_STR00048</summary>
                public static readonly string MISC_STR00048 = "MISC_STR00048";
                /// <summary>MISC_STR00049</summary>
                public static readonly string MISC_STR00049 = "MISC_STR00049";
                /// <summary>MISC_STR00050</summary>
                public static readonly string MISC_STR00050 = "MISC_STR00050";
                /// <summary>MISC_STR00051</summary>
                public static readonly string MISC_STR00051 = "MISC_STR00051";
                /// <summary>MISC_STR00052</summary>
                public static readonly string MISC_STR00052 = "MISC_STR00052";
                /// <summary>MISC_STR00052_DTCO</summary>
                public static readonly string MISC_STR00052_DTCO = "MISC_STR00052_DTCO";
                /// <summary>MISC_STR00052_DTCO_ONLY</summary>
                public static readonly string MISC_STR00052_DTCO_ONLY = "MISC_STR00052_DTCO_ONLY";
                /// <summary>MISC_STR00053</summary>
                public static readonly string MISC_STR00053 = "MISC_STR00053";
                /// <summary>MISC_STR00054</summary>
                public static readonly string MISC_STR00054 = "MISC_STR00054";
                /// <summary>MISC_STR00055</summary>
                public static readonly string MISC_STR00055 = "MISC_STR00055";
                /// <summary>MISC_STR00056</summary>
                public static readonly string MISC_STR00056 = "MISC_STR00056";
                /// <summary>MISC_STR00057</summary>
                public static readonly string MISC_STR00057 = "MISC_STR00057";
                /// <summary>MISC_STR00058</summary>
                public static readonly string MISC_STR00058 = "MISC_STR00058";
                /// <summary>MISC_STR00059</summary>
                public static readonly string MISC_STR00059 = "MISC_STR00059";
                /// <summary>MISC_STR00060</summary>
                public static readonly string MISC_STR00060 = "MISC_STR00060";
                /// <summary>MISC_STR00061</summary>
                public static readonly string MISC_STR00061 = "MISC_STR00061";
                /// <summary>MISC_STR00062</summary>
                public static readonly string MISC_STR00062 = "MISC_STR00062";
                /// <summary>MISC_STR00063</summary>
                public static readonly string MISC_STR00063 = "MISC_STR00063";
                /// <summary>MISC_STR00064</summary>
                public static readonly string MISC_STR00064 = "MISC_STR00064";
                /// <summary>MISC_STR00065</summary>
                public static readonly string MISC_STR00065 = "MISC_STR00065";
                /// <summary>MISC_STR00066</summary>
                public static readonly string MISC_STR00066 = "MISC_STR00066";
                /// <summary>MISC_STR00067</summary>
                public static readonly string MISC_STR00067 = "MISC_STR00067";
                /// <summary>MISC_STR00068</summary>
                public static readonly string MISC_STR00068 = "MISC_STR00068";
                /// <summary>MISC_STR00069</summary>
                public static readonly string MISC_STR00069 = "MISC_STR00069";
                /// <summary>MISC_STR00070</summary>
                public static readonly string MISC_STR00070 = "MISC_STR00070";
                /// <summary>MISC_STR00071</summary>
                public static readonly string MISC_STR00071 = "MISC_STR00071";
                /// <summary>MISC_STR00072</summary>
                public static readonly string MISC_STR00072 = "MISC_STR00072";
                /// <summary>MISC_STR00073</summary>
                public static readonly string MISC_STR00073 = "MISC_STR00073";
                /// <summary>MISC_STR00074</summary>
                public static readonly string MISC_STR00074 = "MISC_STR00074";
                /// <summary>MISC_STR00075</summary>
                public static readonly string MISC_STR00075 = "MISC_STR00075";
                /// <summary>MISC_STR00076</summary>
                public static readonly string MISC_STR00076 = "MISC_STR00076";
                /// <summary>MISC_STR00077</summary>
                public static readonly string MISC_STR00077 = "MISC_STR00077";
                /// <summary>MISC_STR00078</summary>
                public static readonly string MISC_STR00078 = "MISC_STR00078";
                /// <summary>MISC_STR00079</summary>
                public static readonly string MISC_STR00079 = "MISC_STR00079";
                /// <summary>MISC_STR00080</summary>
                public static readonly string MISC_STR00080 = "MISC_STR00080";
                /// <summary>MISC_STR00081</summary>
                public static readonly string MISC_STR00081 = "MISC_STR00081";
                /// <summary>MISC_STR00082</summary>
                public static readonly string MISC_STR00082 = "MISC_STR00082";
                /// <summary>MISC_STR00083</summary>
                public static readonly string MISC_STR00083 = "MISC_STR00083";
                /// <summary>MISC_STR00084</summary>
                public static readonly string MISC_STR00084 = "MISC_STR00084";
                /// <summary>MISC_STR00085</summary>
                public static readonly string MISC_STR00085 = "MISC_STR00085";
                /// <summary>CntxM_ZeitOffset</summary>
                public static readonly string CntxM_ZeitOffset = "CntxM_ZeitOffset";
                /// <summary>UseZoomMinMax</summary>
                public static readonly string UseZoomMinMax = "UseZoomMinMax";
                /// <summary>UseZoomMinMaxTooltip</summary>
                public static readonly string UseZoomMinMaxTooltip = "UseZoomMinMaxTooltip";
            }

            /// <summary> Module SIDECONTROL </summary>
            public static class SIDECONTROL
            {
                /// <summary>SC_STR00000</summary>
                public static readonly string SC_STR00000 = "SC_STR00000";
                /// <summary>SC_STR00001</summary>
                public static readonly string SC_STR00001 = "SC_STR00001";
                /// <summary>SC_STR00002</summary>
                public static readonly string SC_STR00002 = "SC_STR00002";
                /// <summary>SC_STR00003</summary>
                public static readonly string SC_STR00003 = "SC_STR00003";

                /// <summary>id_ShowForDDD</summary>
                public static readonly string id_ShowForDDD = "id_ShowForDDD";
                /// <summary>SC_STR00004</summary>
                public static readonly string SC_STR00004 = "SC_STR00004";
                /// <summary>SC_STR00005</summary>
                public static readonly string SC_STR00005 = "SC_STR00005";
                /// <summary>SC_STR00006</summary>
                public static readonly string SC_STR00006 = "SC_STR00006";
                /// <summary>SC_STR00007</summary>
                public static readonly string SC_STR00007 = "SC_STR00007";
                /// <summary>SC_STR00008</summary>
                public static readonly string SC_STR00008 = "SC_STR00008";
                /// <summary>SC_STR00009</summary>
                public static readonly string SC_STR00009 = "SC_STR00009";
                /// <summary>SC_STR00010</summary>
                public static readonly string SC_STR00010 = "SC_STR00010";
                /// <summary>SC_STR00011</summary>
                public static readonly string SC_STR00011 = "SC_STR00011";
                /// <summary>SC_STR00012</summary>
                public static readonly string SC_STR00012 = "SC_STR00012";
                /// <summary>SC_STR00013</summary>
                public static readonly string SC_STR00013 = "SC_STR00013";
                /// <summary>SC_STR00014</summary>
                public static readonly string SC_STR00014 = "SC_STR00014";
                /// <summary>SC_STR00015</summary>
                public static readonly string SC_STR00015 = "SC_STR00015";
                /// <summary>SC_STR00016</summary>
                public static readonly string SC_STR00016 = "SC_STR00016";
                /// <summary>SC_STR00017</summary>
                public static readonly string SC_STR00017 = "SC_STR00017";
                /// <summary>SC_STR00018</summary>
                public static readonly string SC_STR00018 = "SC_STR00018";
                /// <summary>SC_STR00019</summary>
                public static readonly string SC_STR00019 = "SC_STR00019";
                /// <summary>SC_STR00020</summary>
                public static readonly string SC_STR00020 = "SC_STR00020";
                /// <summary>SC_STR00021</summary>
                public static readonly string SC_STR00021 = "SC_STR00021";
                /// <summary>SC_STR00022</summary>
                public static readonly string SC_STR00022 = "SC_STR00022";
                /// <summary>SC_STR00023</summary>
                public static readonly string SC_STR00023 = "SC_STR00023";
                /// <summary>SC_STR00024</summary>
                public static readonly string SC_STR00024 = "SC_STR00024";
                /// <summary>SC_STR00025</summary>
                public static readonly string SC_STR00025 = "SC_STR00025";
                /// <summary>SC_STR00026</summary>
                public static readonly string SC_STR00026 = "SC_STR00026";
                /// <summary>SC_STR00027</summary>
                public static readonly string SC_STR00027 = "SC_STR00027";
                /// <summary>SC_STR00028</summary>
                public static readonly string SC_STR00028 = "SC_STR00028";
                /// <summary>SC_STR00029</summary>
                public static readonly string SC_STR00029 = "SC_STR00029";
                /// <summary>SC_STR00030</summary>
                public static readonly string SC_STR00030 = "SC_STR00030";
                /// <summary>id_ScalaStyle</summary>
                public static readonly string id_ScalaStyle = "id_ScalaStyle";
                /// <summary>id_ScalaStyle_no</summary>
                public static readonly string id_ScalaStyle_no = "id_ScalaStyle_no";
                /// <summary>id_ScalaStyle_outside</summary>
                public static readonly string id_ScalaStyle_outside = "id_ScalaStyle_outside";
                /// <summary>id_ScalaStyle_inside</summary>
                public static readonly string id_ScalaStyle_inside = "id_ScalaStyle_inside";
                /// <summary>id_ScalaStyle_both</summary>
                public static readonly string id_ScalaStyle_both = "id_ScalaStyle_both";
                /// <summary>SC_STR00032</summary>
                public static readonly string SC_STR00032 = "SC_STR00032";
                /// <summary>SC_STR00033</summary>
                public static readonly string SC_STR00033 = "SC_STR00033";
                /// <summary>SC_STR00034</summary>
                public static readonly string SC_STR00034 = "SC_STR00034";
                /// <summary>SC_STR00035</summary>
                public static readonly string SC_STR00035 = "SC_STR00035";

                /// <summary>id_TextAngleDeg</summary>
                public static readonly string id_TextAngleDeg = "id_TextAngleDeg";
                /// <summary>id_TextFont</summary>
                public static readonly string id_TextFont = "id_TextFont";
                /// <summary>id_TextAlignment</summary>
                public static readonly string id_TextAlignment = "id_TextAlignment";
                /// <summary>id_XTextAlignment_left</summary>
                public static readonly string id_XTextAlignment_left = "id_XTextAlignment_left";
                /// <summary>id_TextAlignment_mid</summary>
                public static readonly string id_TextAlignment_mid = "id_TextAlignment_mid";
                /// <summary>id_XTextAlignment_right</summary>
                public static readonly string id_XTextAlignment_right = "id_XTextAlignment_right";

                /// <summary>id_YTextAlignment_top</summary>
                public static readonly string id_YTextAlignment_top = "id_YTextAlignment_top";
                /// <summary>id_YTextAlignment_bottom</summary>
                public static readonly string id_YTextAlignment_bottom = "id_YTextAlignment_bottom";

                /// <summary>SC_STR00039</summary>
                public static readonly string SC_STR00039 = "SC_STR00039";
                /// <summary>SC_STR00040</summary>
                public static readonly string SC_STR00040 = "SC_STR00040";
                /// <summary>SC_STR00041</summary>
                public static readonly string SC_STR00041 = "SC_STR00041";
                /// <summary>SC_STR00042</summary>
                public static readonly string SC_STR00042 = "SC_STR00042";

                /// <summary>id_AxisStyle</summary>
                public static readonly string id_AxisStyle = "id_AxisStyle";
                /// <summary>id_AxisStyle_No</summary>
                public static readonly string id_AxisStyle_No = "id_AxisStyle_No";
                /// <summary>id_AxisStyle_X</summary>
                public static readonly string id_AxisStyle_X = "id_AxisStyle_X";
                /// <summary>id_AxisStyle_Y</summary>
                public static readonly string id_AxisStyle_Y = "id_AxisStyle_Y";
                /// <summary>id_AxisStyle_Stat</summary>
                public static readonly string id_AxisStyle_Stat = "id_AxisStyle_Stat";

                /// <summary>id_AxisOffset</summary>
                public static readonly string id_AxisOffset = "id_AxisOffset";
                /// <summary>SC_STR00045</summary>
                public static readonly string SC_STR00045 = "SC_STR00045";
                /// <summary>id_TextFontSize</summary>
                public static readonly string id_TextFontSize = "id_TextFontSize";
                /// <summary>id_TextFontColor</summary>
                public static readonly string id_TextFontColor = "id_TextFontColor";
                /// <summary>id_TextOffset</summary>
                public static readonly string id_TextOffset = "id_TextOffset";
                /// <summary>id_TextBoxSize</summary>
                public static readonly string id_TextBoxSize = "id_TextBoxSize";

                /// <summary>SC_STR00048</summary>
                public static readonly string SC_STR00048 = "SC_STR00048";
                /// <summary>SC_STR00049</summary>
                public static readonly string SC_STR00049 = "SC_STR00049";
                /// <summary>SC_STR00050</summary>
                public static readonly string SC_STR00050 = "SC_STR00050";
                /// <summary>SC_STR00051</summary>
                public static readonly string SC_STR00051 = "SC_STR00051";
                /// <summary>SC_STR00052</summary>
                public static readonly string SC_STR00052 = "SC_STR00052";
                /// <summary>SC_STR00053</summary>
                public static readonly string SC_STR00053 = "SC_STR00053";
                /// <summary>SC_STR00054</summary>
                public static readonly string SC_STR00054 = "SC_STR00054";
                /// <summary>SC_STR00055</summary>
                public static readonly string SC_STR00055 = "SC_STR00055";
                /// <summary>SC_STR00056</summary>
                public static readonly string SC_STR00056 = "SC_STR00056";
                /// <summary>SC_STR00057</summary>
                public static readonly string SC_STR00057 = "SC_STR00057";
                /// <summary>SC_STR00058</summary>
                public static readonly string SC_STR00058 = "SC_STR00058";
                /// <summary>SC_STR00059</summary>
                public static readonly string SC_STR00059 = "SC_STR00059";

                /// <summary>SC_STR00060</summary>
                public static readonly string SC_STR00060 = "SC_STR00060";
                /// <summary>SC_STR00061</summary>
                public static readonly string SC_STR00061 = "SC_STR00061";
                /// <summary>SC_STR00062</summary>
                public static readonly string SC_STR00062 = "SC_STR00062";
                /// <summary>SC_STR00063</summary>
                public static readonly string SC_STR00063 = "SC_STR00063";
                /// <summary>SC_STR00064</summary>
                public static readonly string SC_STR00064 = "SC_STR00064";
                /// <summary>SC_STR00065</summary>
                public static readonly string SC_STR00065 = "SC_STR00065";
                /// <summary>SC_STR00066</summary>
                public static readonly string SC_STR00066 = "SC_STR00066";
                /// <summary>SC_STR00067</summary>
                public static readonly string SC_STR00067 = "SC_STR00067";
                /// <summary>SC_STR00068</summary>
                public static readonly string SC_STR00068 = "SC_STR00068";
                /// <summary>SC_STR00069</summary>
                public static readonly string SC_STR00069 = "SC_STR00069";
                /// <summary>SC_STR00070</summary>
                public static readonly string SC_STR00070 = "SC_STR00070";
                /// <summary>SC_STR00071</summary>
                public static readonly string SC_STR00071 = "SC_STR00071";
                /// <summary>SC_STR00072</summary>
                public static readonly string SC_STR00072 = "SC_STR00072";
                /// <summary>SC_STR00073</summary>
                public static readonly string SC_STR00073 = "SC_STR00073";
                /// <summary>SC_STR00074</summary>
                public static readonly string SC_STR00074 = "SC_STR00074";
                /// <summary>SC_STR00075</summary>
                public static readonly string SC_STR00075 = "SC_STR00075";
                /// <summary>SC_STR00076</summary>
                public static readonly string SC_STR00076 = "SC_STR00076";
                /// <summary>SC_STR00077</summary>
                public static readonly string SC_STR00077 = "SC_STR00077";
                /// <summary>SC_STR00078</summary>
                public static readonly string SC_STR00078 = "SC_STR00078";
                /// <summary>SC_STR00079</summary>
                public static readonly string SC_STR00079 = "SC_STR00079";
                /// <summary>SC_STR00080</summary>
                public static readonly string SC_STR00080 = "SC_STR00080";
                /// <summary>SC_STR00081</summary>
                public static readonly string SC_STR00081 = "SC_STR00081";

                /// <summary>id_X_AxLabeling</summary>
                public static readonly string id_X_AxLabeling = "id_X_AxLabeling";
                /// <summary>id_Y_AxLabeling</summary>
                public static readonly string id_Y_AxLabeling = "id_Y_AxLabeling";
                /// <summary>id_Title</summary>
                public static readonly string id_Title = "id_Title";

                /// <summary>SC_STR00082</summary>
                public static readonly string SC_STR00082 = "SC_STR00082";
                /// <summary>SC_STR00083</summary>
                public static readonly string SC_STR00083 = "SC_STR00083";
                /// <summary>SC_STR00084</summary>
                public static readonly string SC_STR00084 = "SC_STR00084";
                /// <summary>SC_STR00085</summary>
                public static readonly string SC_STR00085 = "SC_STR00085";
                /// <summary>SC_STR00086</summary>
                public static readonly string SC_STR00086 = "SC_STR00086";
                /// <summary>SC_STR00087</summary>
                public static readonly string SC_STR00087 = "SC_STR00087";
                /// <summary>SC_STR00088</summary>
                public static readonly string SC_STR00088 = "SC_STR00088";

                /// <summary>SC_STR00089</summary>
                public static readonly string SC_STR00089 = "SC_STR00089";
                /// <summary>SC_STR00090</summary>
                public static readonly string SC_STR00090 = "SC_STR00090";
                /// <summary>SC_STR00091</summary>
                public static readonly string SC_STR00091 = "SC_STR00091";
                /// <summary>SC_STR00092</summary>
                public static readonly string SC_STR00092 = "SC_STR00092";
                /// <summary>SC_STR00093</summary>
                public static readonly string SC_STR00093 = "SC_STR00093";
                /// <summary>SC_STR00094</summary>
                public static readonly string SC_STR00094 = "SC_STR00094";
                /// <summary>SC_STR00095</summary>
                public static readonly string SC_STR00095 = "SC_STR00095";
                /// <summary>id_AxisLabel</summary>
                public static readonly string id_AxisLabel = "id_AxisLabel";
                /// <summary>id_TitleText</summary>
                public static readonly string id_TitleText = "id_TitleText";

                /// <summary>SC_STR00098</summary>
                public static readonly string SC_STR00098 = "SC_STR00098";
                /// <summary>SC_STR00099</summary>
                public static readonly string SC_STR00099 = "SC_STR00099";
                /// <summary>SC_STR00100</summary>
                public static readonly string SC_STR00100 = "SC_STR00100";
                /// <summary>SC_STR00101</summary>
                public static readonly string SC_STR00101 = "SC_STR00101";
                /// <summary>SC_STR00102</summary>
                public static readonly string SC_STR00102 = "SC_STR00102";
                /// <summary>SC_STR00103</summary>
                public static readonly string SC_STR00103 = "SC_STR00103";
                /// <summary>SC_STR00104</summary>
                public static readonly string SC_STR00104 = "SC_STR00104";
                /// <summary>SC_STR00105</summary>
                public static readonly string SC_STR00105 = "SC_STR00105";
                /// <summary>SC_STR00106</summary>
                public static readonly string SC_STR00106 = "SC_STR00106";
                /// <summary>SC_STR00107</summary>
                public static readonly string SC_STR00107 = "SC_STR00107";
                /// <summary>SC_STR00108</summary>
                public static readonly string SC_STR00108 = "SC_STR00108";
                /// <summary>SC_STR00109</summary>
                public static readonly string SC_STR00109 = "SC_STR00109";
                /// <summary>SC_STR00110</summary>
                public static readonly string SC_STR00110 = "SC_STR00110";
                /// <summary>SC_STR00111</summary>
                public static readonly string SC_STR00111 = "SC_STR00111";
                /// <summary>SC_STR00112</summary>
                public static readonly string SC_STR00112 = "SC_STR00112";
                /// <summary>SC_STR00113</summary>
                public static readonly string SC_STR00113 = "SC_STR00113";
                /// <summary>SC_STR00114</summary>
                public static readonly string SC_STR00114 = "SC_STR00114";
                /// <summary>SC_STR00115</summary>
                public static readonly string SC_STR00115 = "SC_STR00115";
                /// <summary>SC_STR00116</summary>
                public static readonly string SC_STR00116 = "SC_STR00116";
                /// <summary>SC_STR00117</summary>
                public static readonly string SC_STR00117 = "SC_STR00117";
                /// <summary>SC_STR00118</summary>
                public static readonly string SC_STR00118 = "SC_STR00118";
                /// <summary>SC_STR00119</summary>
                public static readonly string SC_STR00119 = "SC_STR00119";
                /// <summary>SC_STR00120</summary>
                public static readonly string SC_STR00120 = "SC_STR00120";
                /// <summary>SC_STR00121</summary>
                public static readonly string SC_STR00121 = "SC_STR00121";
                /// <summary>SC_STR00122</summary>
                public static readonly string SC_STR00122 = "SC_STR00122";
                /// <summary>SC_STR00123</summary>
                public static readonly string SC_STR00123 = "SC_STR00123";
                /// <summary>SC_STR00124</summary>
                public static readonly string SC_STR00124 = "SC_STR00124";
                /// <summary>SC_STR00125</summary>
                public static readonly string SC_STR00125 = "SC_STR00125";
                /// <summary>SC_STR00126</summary>
                public static readonly string SC_STR00126 = "SC_STR00126";
                /// <summary>SC_STR00127</summary>
                public static readonly string SC_STR00127 = "SC_STR00127";
                /// <summary>SC_STR00128</summary>
                public static readonly string SC_STR00128 = "SC_STR00128";
                /// <summary>SC_STR00129</summary>
                public static readonly string SC_STR00129 = "SC_STR00129";

                /// <summary>SC_Path3DModel</summary>
                public static readonly string SC_Path3DModel = "SC_Path3DModel";
                ///<summary>BFieldChart</summary>
                public static readonly string BFieldChart = "BFieldChart";
                ///<summary>AreaLabel</summary>
                public static readonly string AreaLabel = "AreaLabel";


                ///<summary>id_TextBorderActive</summary>
                public static readonly string id_TextBorderActive = "id_TextBorderActive";
                ///<summary>id_TextBorderLineColor</summary>
                public static readonly string id_TextBorderLineColor = "id_TextBorderLineColor";
                ///<summary>id_TextBoxFillActive</summary>
                public static readonly string id_TextBoxFillActive = "id_TextBoxFillActive";
                ///<summary>id_TextBoxFillColor</summary>
                public static readonly string id_TextBoxFillColor = "id_TextBoxFillColor";
                ///<summary>id_FontStyle</summary>
                public static readonly string id_FontStyle = "id_FontStyle";
                ///<summary>id_FontStyle_regular</summary>
                public static readonly string id_FontStyle_regular = "id_FontStyle_regular";
                ///<summary>id_FontStyle_bold</summary>
                public static readonly string id_FontStyle_bold = "id_FontStyle_bold";
                ///<summary>id_FontStyle_italic</summary>
                public static readonly string id_FontStyle_italic = "id_FontStyle_italic";
                ///<summary>id_FontStyle_underline</summary>
                public static readonly string id_FontStyle_underline = "id_FontStyle_underline";
                ///<summary>id_FontStyle_strikeout</summary>
                public static readonly string id_FontStyle_strikeout = "id_FontStyle_strikeout";
                ///<summary>id_TextStyle</summary>
                public static readonly string id_TextStyle = "id_TextStyle";
                ///<summary>id_TextStyle_mix</summary>
                public static readonly string id_TextStyle_mix = "id_TextStyle_mix";
                ///<summary>id_TextStyle_wo</summary>
                public static readonly string id_TextStyle_wo = "id_TextStyle_wo";
                ///<summary>id_TextStyle_sn</summary>
                public static readonly string id_TextStyle_sn = "id_TextStyle_sn";
                ///<summary>id_TextStyle_ns</summary>
                public static readonly string id_TextStyle_ns = "id_TextStyle_ns";
                ///<summary>id_TextStyle_ow</summary>
                public static readonly string id_TextStyle_ow = "id_TextStyle_ow";
                ///<summary>id_CurveActive</summary>
                public static readonly string id_CurveActive = "id_CurveActive";


                ///<summary>LabelTopOffsetCorr</summary>
                public static readonly string LabelTopOffsetCorr = "LabelTopOffsetCorr";
                ///<summary>LabelExpanderChannels</summary>
                public static readonly string LabelExpanderChannels = "LabelExpanderChannels";
                ///<summary>SourceChannel</summary>
                public static readonly string SourceChannel = "SourceChannel";
                ///<summary>OffsetChannel</summary>
                public static readonly string OffsetChannel = "OffsetChannel";
                ///<summary>TargetChannel</summary>
                public static readonly string TargetChannel = "TargetChannel";
                ///<summary>TooltipSourceChannel</summary>
                public static readonly string TooltipSourceChannel = "TooltipSourceChannel";
                ///<summary>TooltipOffsetChannel</summary>
                public static readonly string TooltipOffsetChannel = "TooltipOffsetChannel";
                ///<summary>TooltipTargetChannel</summary>
                public static readonly string TooltipTargetChannel = "TooltipTargetChannel";
                ///<summary>LabelExpanderOffsetCalc</summary>
                public static readonly string LabelExpanderOffsetCalc = "LabelExpanderOffsetCalc";
                ///<summary>LabelExpanderRINCalc</summary>
                public static readonly string LabelExpanderRINCalc = "LabelExpanderRINCalc";
                ///<summary>LabelExpanderQuickOffsets</summary>
                public static readonly string LabelExpanderQuickOffsets = "LabelExpanderQuickOffsets";
                ///<summary>ShowEventExplanation</summary>
                public static readonly string ShowEventExplanation = "ShowEventExplanation";
                ///<summary>PrintTableBackround</summary>
                public static readonly string PrintTableBackround = "PrintTableBackround";

            }

            /// <summary> Module UNITS </summary>
            public static class UNITS
            {
                /// <summary>UNIT_00001</summary>
                public static readonly string UNIT_00001 = "UNIT_00001";
                /// <summary>UNIT_00002</summary>
                public static readonly string UNIT_00002 = "UNIT_00002";
                /// <summary>UNIT_00003</summary>
                public static readonly string UNIT_00003 = "UNIT_00003";
                /// <summary>UNIT_00004</summary>
                public static readonly string UNIT_00004 = "UNIT_00004";
                /// <summary>UNIT_00005</summary>
                public static readonly string UNIT_00005 = "UNIT_00005";
                /// <summary>UNIT_00006</summary>
                public static readonly string UNIT_00006 = "UNIT_00006";
                /// <summary>UNIT_00007</summary>
                public static readonly string UNIT_00007 = "UNIT_00007";
                /// <summary>UNIT_00008</summary>
                public static readonly string UNIT_00008 = "UNIT_00008";
                /// <summary>UNIT_00009</summary>
                public static readonly string UNIT_00009 = "UNIT_00009";
                /// <summary>UNIT_00010</summary>
                public static readonly string UNIT_00010 = "UNIT_00010";
                /// <summary>UNIT_00011</summary>
                public static readonly string UNIT_00011 = "UNIT_00011";
                /// <summary>UNIT_00012</summary>
                public static readonly string UNIT_00012 = "UNIT_00012";
                /// <summary>UNIT_00013</summary>
                public static readonly string UNIT_00013 = "UNIT_00013";
                /// <summary>UNIT_00014</summary>
                public static readonly string UNIT_00014 = "UNIT_00014";
                /// <summary>UNIT_00015</summary>
                public static readonly string UNIT_00015 = "UNIT_00015";
                /// <summary>UNIT_00016</summary>
                public static readonly string UNIT_00016 = "UNIT_00016";
                /// <summary>UNIT_00017</summary>
                public static readonly string UNIT_00017 = "UNIT_00017";
                /// <summary>UNIT_00018</summary>
                public static readonly string UNIT_00018 = "UNIT_00018";
                /// <summary>UNIT_00019</summary>
                public static readonly string UNIT_00019 = "UNIT_00019";
                /// <summary>UNIT_00020</summary>
                public static readonly string UNIT_00020 = "UNIT_00020";
                /// <summary>UNIT_00021</summary>
                public static readonly string UNIT_00021 = "UNIT_00021";
                /// <summary>UNIT_00022</summary>
                public static readonly string UNIT_00022 = "UNIT_00022";
                /// <summary>UNIT_00023</summary>
                public static readonly string UNIT_00023 = "UNIT_00023";
                /// <summary>UNIT_00024</summary>
                public static readonly string UNIT_00024 = "UNIT_00024";
                /// <summary>UNIT_00025</summary>
                public static readonly string UNIT_00025 = "UNIT_00025";
                /// <summary>UNIT_00026</summary>
                public static readonly string UNIT_00026 = "UNIT_00026";
                /// <summary>UNIT_00027</summary>
                public static readonly string UNIT_00027 = "UNIT_00027";
                /// <summary>UNIT_00028</summary>
                public static readonly string UNIT_00028 = "UNIT_00028";
                /// <summary>UNIT_00029</summary>
                public static readonly string UNIT_00029 = "UNIT_00029";
                /// <summary>UNIT_00030</summary>
                public static readonly string UNIT_00030 = "UNIT_00030";
                /// <summary>UNIT_00031</summary>
                public static readonly string UNIT_00031 = "UNIT_00031";
                /// <summary>UNIT_00032</summary>
                public static readonly string UNIT_00032 = "UNIT_00032";
                /// <summary>UNIT_00033</summary>
                public static readonly string UNIT_00033 = "UNIT_00033";
                /// <summary>UNIT_00034</summary>
                public static readonly string UNIT_00034 = "UNIT_00034";
                /// <summary>UNIT_00035</summary>
                public static readonly string UNIT_00035 = "UNIT_00035";
                /// <summary>UNIT_00036</summary>
                public static readonly string UNIT_00036 = "UNIT_00036";
                /// <summary>UNIT_00037</summary>
                public static readonly string UNIT_00037 = "UNIT_00037";
                /// <summary>UNIT_00038</summary>
                public static readonly string UNIT_00038 = "UNIT_00038";
                /// <summary>UNIT_00039</summary>
                public static readonly string UNIT_00039 = "UNIT_00039";
                /// <summary>UNIT_00040</summary>
                public static readonly string UNIT_00040 = "UNIT_00040";
                /// <summary>UNIT_00041</summary>
                public static readonly string UNIT_00041 = "UNIT_00041";
                /// <summary>UNIT_00042</summary>
                public static readonly string UNIT_00042 = "UNIT_00042";
                /// <summary>UNIT_00043</summary>
                public static readonly string UNIT_00043 = "UNIT_00043";
                /// <summary>UNIT_00044</summary>
                public static readonly string UNIT_00044 = "UNIT_00044";
                /// <summary>UNIT_00045</summary>
                public static readonly string UNIT_00045 = "UNIT_00045";
                /// <summary>UNIT_00046</summary>
                public static readonly string UNIT_00046 = "UNIT_00046";
                /// <summary>UNIT_00047</summary>
                public static readonly string UNIT_00047 = "UNIT_00047";
                /// <summary>UNIT_00048</summary>
                public static readonly string UNIT_00048 = "UNIT_00048";
                /// <summary>UNIT_00049</summary>
                public static readonly string UNIT_00049 = "UNIT_00049";
                /// <summary>UNIT_00050</summary>
                public static readonly string UNIT_00050 = "UNIT_00050";
                /// <summary>UNIT_00051</summary>
                public static readonly string UNIT_00051 = "UNIT_00051";
                /// <summary>UNIT_00052</summary>
                public static readonly string UNIT_00052 = "UNIT_00052";
                /// <summary>UNIT_00053</summary>
                public static readonly string UNIT_00053 = "UNIT_00053";
                /// <summary>UNIT_00054</summary>
                public static readonly string UNIT_00054 = "UNIT_00054";
                /// <summary>UNIT_00055</summary>
                public static readonly string UNIT_00055 = "UNIT_00055";
                /// <summary>UNIT_00056</summary>
                public static readonly string UNIT_00056 = "UNIT_00056";
                /// <summary>UNIT_00057</summary>
                public static readonly string UNIT_00057 = "UNIT_00057";
                /// <summary>UNIT_00058</summary>
                public static readonly string UNIT_00058 = "UNIT_00058";
                /// <summary>UNIT_00059</summary>
                public static readonly string UNIT_00059 = "UNIT_00059";
                /// <summary>UNIT_00060</summary>
                public static readonly string UNIT_00060 = "UNIT_00060";
                /// <summary>UNIT_00061</summary>
                public static readonly string UNIT_00061 = "UNIT_00061";
                /// <summary>UNIT_00062</summary>
                public static readonly string UNIT_00062 = "UNIT_00062";
                /// <summary>UNIT_00063</summary>
                public static readonly string UNIT_00063 = "UNIT_00063";
                /// <summary>UNIT_00064</summary>
                public static readonly string UNIT_00064 = "UNIT_00064";
                /// <summary>UNIT_00065</summary>
                public static readonly string UNIT_00065 = "UNIT_00065";
                /// <summary>UNIT_00066</summary>
                public static readonly string UNIT_00066 = "UNIT_00066";
                /// <summary>UNIT_00067</summary>
                public static readonly string UNIT_00067 = "UNIT_00067";
                /// <summary>UNIT_00068</summary>
                public static readonly string UNIT_00068 = "UNIT_00068";
                /// <summary>UNIT_00069</summary>
                public static readonly string UNIT_00069 = "UNIT_00069";
                /// <summary>UNIT_00070</summary>
                public static readonly string UNIT_00070 = "UNIT_00070";
                /// <summary>UNIT_00071</summary>
                public static readonly string UNIT_00071 = "UNIT_00071";
                /// <summary>UNIT_00072</summary>
                public static readonly string UNIT_00072 = "UNIT_00072";
                /// <summary>UNIT_00073</summary>
                public static readonly string UNIT_00073 = "UNIT_00073";
                /// <summary>UNIT_00074</summary>
                public static readonly string UNIT_00074 = "UNIT_00074";
                /// <summary>UNIT_00075</summary>
                public static readonly string UNIT_00075 = "UNIT_00075";
                /// <summary>UNIT_00076</summary>
                public static readonly string UNIT_00076 = "UNIT_00076";
                /// <summary>UNIT_00077</summary>
                public static readonly string UNIT_00077 = "UNIT_00077";
                /// <summary>UNIT_00078</summary>
                public static readonly string UNIT_00078 = "UNIT_00078";
                /// <summary>UNIT_00079</summary>
                public static readonly string UNIT_00079 = "UNIT_00079";
                /// <summary>UNIT_00080</summary>
                public static readonly string UNIT_00080 = "UNIT_00080";
                /// <summary>UNIT_00081</summary>
                public static readonly string UNIT_00081 = "UNIT_00081";
                /// <summary>UNIT_00082</summary>
                public static readonly string UNIT_00082 = "UNIT_00082";
                /// <summary>UNIT_00083</summary>
                public static readonly string UNIT_00083 = "UNIT_00083";
                /// <summary>UNIT_00084</summary>
                public static readonly string UNIT_00084 = "UNIT_00084";
                /// <summary>UNIT_00085</summary>
                public static readonly string UNIT_00085 = "UNIT_00085";
                /// <summary>UNIT_00086</summary>
                public static readonly string UNIT_00086 = "UNIT_00086";
                /// <summary>UNIT_00087</summary>
                public static readonly string UNIT_00087 = "UNIT_00087";
                /// <summary>UNIT_00088</summary>
                public static readonly string UNIT_00088 = "UNIT_00088";
                /// <summary>UNIT_00089</summary>
                public static readonly string UNIT_00089 = "UNIT_00089";
                /// <summary>UNIT_00090</summary>
                public static readonly string UNIT_00090 = "UNIT_00090";
                /// <summary>UNIT_00091</summary>
                public static readonly string UNIT_00091 = "UNIT_00091";
                /// <summary>UNIT_00092</summary>
                public static readonly string UNIT_00092 = "UNIT_00092";
                /// <summary>UNIT_00093</summary>
                public static readonly string UNIT_00093 = "UNIT_00093";
                /// <summary>UNIT_00094</summary>
                public static readonly string UNIT_00094 = "UNIT_00094";
                /// <summary>UNIT_00095</summary>
                public static readonly string UNIT_00095 = "UNIT_00095";
                /// <summary>UNIT_00096</summary>
                public static readonly string UNIT_00096 = "UNIT_00096";
                /// <summary>UNIT_00097</summary>
                public static readonly string UNIT_00097 = "UNIT_00097";
                /// <summary>UNIT_00098</summary>
                public static readonly string UNIT_00098 = "UNIT_00098";
                /// <summary>UNIT_00099</summary>
                public static readonly string UNIT_00099 = "UNIT_00099";
                /// <summary>UNIT_00100</summary>
                public static readonly string UNIT_00100 = "UNIT_00100";
                /// <summary>UNIT_00101</summary>
                public static readonly string UNIT_00101 = "UNIT_00101";
                /// <summary>UNIT_00102</summary>
                public static readonly string UNIT_00102 = "UNIT_00102";
                /// <summary>UNIT_00103</summary>
                public static readonly string UNIT_00103 = "UNIT_00103";
                /// <summary>UNIT_00104</summary>
                public static readonly string UNIT_00104 = "UNIT_00104";
                /// <summary>UNIT_00105</summary>
                public static readonly string UNIT_00105 = "UNIT_00105";
                /// <summary>UNIT_00106</summary>
                public static readonly string UNIT_00106 = "UNIT_00106";
                /// <summary>UNIT_00107</summary>
                public static readonly string UNIT_00107 = "UNIT_00107";
                /// <summary>UNIT_00108</summary>
                public static readonly string UNIT_00108 = "UNIT_00108";
                /// <summary>UNIT_00109</summary>
                public static readonly string UNIT_00109 = "UNIT_00109";
                /// <summary>UNIT_00110</summary>
                public static readonly string UNIT_00110 = "UNIT_00110";
                /// <summary>UNIT_00111</summary>
                public static readonly string UNIT_00111 = "UNIT_00111";
                /// <summary>UNIT_00112</summary>
                public static readonly string UNIT_00112 = "UNIT_00112";
                /// <summary>UNIT_00113</summary>
                public static readonly string UNIT_00113 = "UNIT_00113";
                /// <summary>UNIT_00114</summary>
                public static readonly string UNIT_00114 = "UNIT_00114";
                /// <summary>UNIT_00115</summary>
                public static readonly string UNIT_00115 = "UNIT_00115";
                /// <summary>UNIT_00116</summary>
                public static readonly string UNIT_00116 = "UNIT_00116";
                /// <summary>UNIT_00117</summary>
                public static readonly string UNIT_00117 = "UNIT_00117";
                /// <summary>UNIT_00118</summary>
                public static readonly string UNIT_00118 = "UNIT_00118";
                /// <summary>UNIT_00119</summary>
                public static readonly string UNIT_00119 = "UNIT_00119";
                /// <summary>UNIT_00120</summary>
                public static readonly string UNIT_00120 = "UNIT_00120";
                /// <summary>UNIT_00121</summary>
                public static readonly string UNIT_00121 = "UNIT_00121";
                /// <summary>UNIT_00122</summary>
                public static readonly string UNIT_00122 = "UNIT_00122";
                /// <summary>UNIT_00123</summary>
                public static readonly string UNIT_00123 = "UNIT_00123";
                /// <summary>UNIT_00124</summary>
                public static readonly string UNIT_00124 = "UNIT_00124";
                /// <summary>UNIT_00125</summary>
                public static readonly string UNIT_00125 = "UNIT_00125";
                /// <summary>UNIT_00126</summary>
                public static readonly string UNIT_00126 = "UNIT_00126";
                /// <summary>UNIT_00127</summary>
                public static readonly string UNIT_00127 = "UNIT_00127";
                /// <summary>UNIT_00128</summary>
                public static readonly string UNIT_00128 = "UNIT_00128";
                /// <summary>UNIT_00129</summary>
                public static readonly string UNIT_00129 = "UNIT_00129";
                /// <summary>UNIT_00130</summary>
                public static readonly string UNIT_00130 = "UNIT_00130";
                /// <summary>UNIT_00131</summary>
                public static readonly string UNIT_00131 = "UNIT_00131";
                /// <summary>UNIT_00132</summary>
                public static readonly string UNIT_00132 = "UNIT_00132";
                /// <summary>UNIT_00133</summary>
                public static readonly string UNIT_00133 = "UNIT_00133";
                /// <summary>UNIT_00134</summary>
                public static readonly string UNIT_00134 = "UNIT_00134";
                /// <summary>UNIT_00135</summary>
                public static readonly string UNIT_00135 = "UNIT_00135";
                /// <summary>UNIT_00136</summary>
                public static readonly string UNIT_00136 = "UNIT_00136";
                /// <summary>UNIT_00137</summary>
                public static readonly string UNIT_00137 = "UNIT_00137";
                /// <summary>UNIT_00138</summary>
                public static readonly string UNIT_00138 = "UNIT_00138";
                /// <summary>UNIT_00139</summary>
                public static readonly string UNIT_00139 = "UNIT_00139";
                /// <summary>UNIT_00140</summary>
                public static readonly string UNIT_00140 = "UNIT_00140";
                /// <summary>UNIT_00141</summary>
                public static readonly string UNIT_00141 = "UNIT_00141";
                /// <summary>UNIT_00142</summary>
                public static readonly string UNIT_00142 = "UNIT_00142";
                /// <summary>UNIT_00143</summary>
                public static readonly string UNIT_00143 = "UNIT_00143";
                /// <summary>UNIT_00144</summary>
                public static readonly string UNIT_00144 = "UNIT_00144";
                /// <summary>UNIT_00145</summary>
                public static readonly string UNIT_00145 = "UNIT_00145";
                /// <summary>UNIT_00146</summary>
                public static readonly string UNIT_00146 = "UNIT_00146";
                /// <summary>UNIT_00147</summary>
                public static readonly string UNIT_00147 = "UNIT_00147";
                /// <summary>UNIT_00148</summary>
                public static readonly string UNIT_00148 = "UNIT_00148";
                /// <summary>UNIT_00149</summary>
                public static readonly string UNIT_00149 = "UNIT_00149";
                /// <summary>UNIT_00150</summary>
                public static readonly string UNIT_00150 = "UNIT_00150";
                /// <summary>UNIT_00151</summary>
                public static readonly string UNIT_00151 = "UNIT_00151";
                /// <summary>UNIT_00152</summary>
                public static readonly string UNIT_00152 = "UNIT_00152";
                /// <summary>UNIT_00153</summary>
                public static readonly string UNIT_00153 = "UNIT_00153";
                /// <summary>UNIT_00154</summary>
                public static readonly string UNIT_00154 = "UNIT_00154";
                /// <summary>UNIT_00155</summary>
                public static readonly string UNIT_00155 = "UNIT_00155";
                /// <summary>UNIT_00156</summary>
                public static readonly string UNIT_00156 = "UNIT_00156";
                /// <summary>UNIT_00157</summary>
                public static readonly string UNIT_00157 = "UNIT_00157";
                /// <summary>UNIT_00158</summary>
                public static readonly string UNIT_00158 = "UNIT_00158";
                /// <summary>UNIT_00159</summary>
                public static readonly string UNIT_00159 = "UNIT_00159";
                /// <summary>UNIT_00160</summary>
                public static readonly string UNIT_00160 = "UNIT_00160";
                /// <summary>UNIT_00161</summary>
                public static readonly string UNIT_00161 = "UNIT_00161";
                /// <summary>UNIT_00162</summary>
                public static readonly string UNIT_00162 = "UNIT_00162";
                /// <summary>UNIT_00163</summary>
                public static readonly string UNIT_00163 = "UNIT_00163";
                /// <summary>UNIT_00164</summary>
                public static readonly string UNIT_00164 = "UNIT_00164";
                /// <summary>UNIT_00165</summary>
                public static readonly string UNIT_00165 = "UNIT_00165";
                /// <summary>UNIT_00166</summary>
                public static readonly string UNIT_00166 = "UNIT_00166";
                /// <summary>UNIT_00167</summary>
                public static readonly string UNIT_00167 = "UNIT_00167";
                /// <summary>UNIT_00168</summary>
                public static readonly string UNIT_00168 = "UNIT_00168";
                /// <summary>UNIT_00169</summary>
                public static readonly string UNIT_00169 = "UNIT_00169";
                /// <summary>UNIT_00170</summary>
                public static readonly string UNIT_00170 = "UNIT_00170";
                /// <summary>UNIT_00171</summary>
                public static readonly string UNIT_00171 = "UNIT_00171";
                /// <summary>UNIT_00172</summary>
                public static readonly string UNIT_00172 = "UNIT_00172";
                /// <summary>UNIT_00173</summary>
                public static readonly string UNIT_00173 = "UNIT_00173";
                /// <summary>UNIT_00174</summary>
                public static readonly string UNIT_00174 = "UNIT_00174";
                /// <summary>UNIT_00175</summary>
                public static readonly string UNIT_00175 = "UNIT_00175";
                /// <summary>UNIT_00176</summary>
                public static readonly string UNIT_00176 = "UNIT_00176";
                /// <summary>UNIT_00177</summary>
                public static readonly string UNIT_00177 = "UNIT_00177";
                /// <summary>UNIT_00178</summary>
                public static readonly string UNIT_00178 = "UNIT_00178";
                /// <summary>UNIT_00179</summary>
                public static readonly string UNIT_00179 = "UNIT_00179";
                /// <summary>UNIT_00180</summary>
                public static readonly string UNIT_00180 = "UNIT_00180";
                /// <summary>UNIT_00181</summary>
                public static readonly string UNIT_00181 = "UNIT_00181";
                /// <summary>UNIT_00182</summary>
                public static readonly string UNIT_00182 = "UNIT_00182";
                /// <summary>UNIT_00183</summary>
                public static readonly string UNIT_00183 = "UNIT_00183";
                /// <summary>UNIT_00184</summary>
                public static readonly string UNIT_00184 = "UNIT_00184";
                /// <summary>UNIT_00185</summary>
                public static readonly string UNIT_00185 = "UNIT_00185";
                /// <summary>UNIT_00186</summary>
                public static readonly string UNIT_00186 = "UNIT_00186";
                /// <summary>UNIT_00187</summary>
                public static readonly string UNIT_00187 = "UNIT_00187";
                /// <summary>UNIT_00188</summary>
                public static readonly string UNIT_00188 = "UNIT_00188";
                /// <summary>UNIT_00189</summary>
                public static readonly string UNIT_00189 = "UNIT_00189";
                /// <summary>UNIT_00190</summary>
                public static readonly string UNIT_00190 = "UNIT_00190";
                /// <summary>UNIT_00191</summary>
                public static readonly string UNIT_00191 = "UNIT_00191";
                /// <summary>UNIT_00192</summary>
                public static readonly string UNIT_00192 = "UNIT_00192";
                /// <summary>UNIT_00193</summary>
                public static readonly string UNIT_00193 = "UNIT_00193";
                /// <summary>UNIT_00194</summary>
                public static readonly string UNIT_00194 = "UNIT_00194";
                /// <summary>UNIT_00195</summary>
                public static readonly string UNIT_00195 = "UNIT_00195";
                /// <summary>UNIT_00196</summary>
                public static readonly string UNIT_00196 = "UNIT_00196";
                /// <summary>UNIT_00197</summary>
                public static readonly string UNIT_00197 = "UNIT_00197";
                /// <summary>UNIT_00198</summary>
                public static readonly string UNIT_00198 = "UNIT_00198";
                /// <summary>UNIT_00199</summary>
                public static readonly string UNIT_00199 = "UNIT_00199";
                /// <summary>UNIT_00200</summary>
                public static readonly string UNIT_00200 = "UNIT_00200";
                /// <summary>UNIT_00201</summary>
                public static readonly string UNIT_00201 = "UNIT_00201";
                /// <summary>UNIT_00202</summary>
                public static readonly string UNIT_00202 = "UNIT_00202";
                /// <summary>UNIT_00203</summary>
                public static readonly string UNIT_00203 = "UNIT_00203";
                /// <summary>UNIT_00204</summary>
                public static readonly string UNIT_00204 = "UNIT_00204";
                /// <summary>UNIT_00205</summary>
                public static readonly string UNIT_00205 = "UNIT_00205";
                /// <summary>UNIT_00206</summary>
                public static readonly string UNIT_00206 = "UNIT_00206";
           }
        }
        
    }
}

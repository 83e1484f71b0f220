/*
 * Exposes connection operations to COM clients through an AutoDual class interface and ProgId.
 * Nearly every method forwards to the object returned by ServerConnectionManager.GetInstance();
 * SetConnectionType calls the static SetServerType instead. Integer language ids from the caller
 * are turned into culture strings by GetLanguage before Open and ChangeLanguage pass them on.
 * Results from the manager are returned unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace B1WebBridge
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("B1WebBridge.WebServerConnection")]
    [Guid("88DA46BB-DE8B-40C3-9FBE-0F8E601C7605")]
    public class WebServerConnection
    {
        /// <summary>
        /// COM activation through the ProgId needs a public parameterless constructor.
        /// </summary>
        public WebServerConnection() { }
        /// <summary>
        /// This goes through a static method and does not call GetInstance itself.
        /// </summary>
        public void SetConnectionType(int serverType)
        {
            ServerConnectionManager.SetServerType(serverType);

        }

        /// <summary>
        /// Both parameters are ref, so whatever the manager assigns is written back into the COM
        /// caller's variables.
        /// </summary>
        public void GetServerLoginAccountInfo(ref string usrName, ref string usrPawd)
        {
            ServerConnectionManager.GetInstance().GetServerLoginAccountInfo(ref usrName, ref usrPawd);
        }

        public void DeployPackage(string packageCode)
        {
            ServerConnectionManager.GetInstance().DeployPackage(packageCode);
        }

        public int DeployHanaModel(long modelAbsEntry)
        {
            return ServerConnectionManager.GetInstance().DeployHanaModel(modelAbsEntry);
        }

        public int DeleteHanaModel(long modelAbsEntry)
        {
            return ServerConnectionManager.GetInstance().DeleteHanaModel(modelAbsEntry);
        }

        public int UpdateHanaModel(long modelAbsEntry)
        {
            // Update maps onto the manager's UpgradeHanaModel; the name differs between the two
            // layers.
            return ServerConnectionManager.GetInstance().UpgradeHanaModel(modelAbsEntry);
        }

        public int RedeployHanaModel(long modelAbsEntry)
        {
            return ServerConnectionManager.GetInstance().RedeployHanaModel(modelAbsEntry);
        }

        public int CheckTaskStatus(long taskId)
        {
            return ServerConnectionManager.GetInstance().CheckTaskStatus(taskId);
        }

        public int CheckModelStatus(long modelAbsEntry)
        {
            return ServerConnectionManager.GetInstance().CheckModelStatus(modelAbsEntry);
        }

        /// <summary>
        /// language arrives as an integer index and is converted by GetLanguage, so 3 becomes
        /// "en-US"; Login's integer result is passed straight back.
        /// </summary>
        public int Open(string url, string database, string username, string password, int language, bool trustServer)
        {
            return ServerConnectionManager.GetInstance().Login(url, database, username, password, GetLanguage(language), trustServer);
        }

        public bool CheckB1AMigrated(string companyName)
        {
            return ServerConnectionManager.GetInstance().CheckB1AMigrated(companyName);
        }

        public string Request(string url)
        {
            return ServerConnectionManager.GetInstance().Request(url);
        }

        public int ChangeLanguage(int language)
        {
            // The same integer-to-culture conversion as Open is applied before the manager's
            // ChangeLanguage is called.
            return ServerConnectionManager.GetInstance().ChangeLanguage(GetLanguage(language));
        }

        public string GetEnabledCompanyList()
        {
            return ServerConnectionManager.GetInstance().GetEnabledCompanyList();
        }

        public void Close()
        {
            // This is the same Clean that Login invokes before connecting.
            ServerConnectionManager.GetInstance().Clean();
        }

        /// <summary>
        /// The array position is the lookup key used by GetLanguage: index 0 is "xx-xx", 1 is
        /// "he-IL", 3 is "en-US" and the last, 35, is "zh-TW". The 36 entries allow ids 0 to 35.
        /// </summary>
        static readonly string[] languages = { "xx-xx", //DummyLang = -1
                                           "he-IL", //HebrewLang = 0
                                           "es-AR", //ArSpanishLang = 2
                                           "en-US", //AmericanEnglishLang = 3
                                           "xx-XX", //XxCustomLang = 4
                                           "pl-PL", //PolishLang = 5
                                           "en-SG", //SingaporeEnglishLang = 6
                                           "es-PA", //PaSpanishLang = 7
                                           "en-GB", //BritishEnglishLang = 8
                                           "de-DE", //GermanLang = 9
                                           "sr-YU", //YuSerbianLang = 10
                                           "da-DK", //DanishLang = 11
                                           "no-NO", //NorwegianLang = 12
                                           "it-IT", //ItalianLang = 13
                                           "hu-HU", //HungarianLang = 14
                                           "zh-CN", //SimplifiedChineseLang = 15
                                           "nl-NL", //DutchLang = 16
                                           "fi-FI", //FinnishLang = 17
                                           "el-GR", //GreekLang = 18
                                           "pt-PT", //PortugueseLang = 19
                                           "sv-SE", //SwedishLang = 20
                                           "en-CY", //CyprusGreekLang = 21
                                           "fr-FR", //FrenchLang = 22
                                           "es-ES", //SpanishLang = 23
                                           "ru-RU", //RussianLang = 24
                                           "es-CO", //CoSpanishLang = 25
                                           "cs-CZ", //CzechLang = 26
                                           "sk-SK", //SlovakLang = 27
                                           "ko-KR", //KoreanLang = 28
                                           "pt-BR", //BrPortugueseLang = 29
                                           "ja-JP", //JapaneseLang = 30
                                           "tr-TR", //TurkishLang = 31
                                           "ar-AE", //AraEmiratesArabicLang = 32
                                           "xx-xx", //EstLang = 33
                                           "xx-xx", //LatviaLang = 34
                                           "zh-TW" };// ChinaTraditionalLang = 35

        private static string GetLanguage(int langId)
        {
            // Ids outside 0 to 35, such as -1 or 36, fall back to index 0, so the caller gets
            // "xx-xx" instead of an exception.
            if (langId < 0 || langId >= languages.Length)
            {
                langId = 0;
            }
            return languages[langId];
        }
    }
}

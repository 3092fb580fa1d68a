/*
 * Turns the sampled stays of a theme into two export files, a tab-separated text file and an
 * indented JSON file, and it also writes one empty dossier element per stay to an XML writer.
 * GenererXml fetches the samples through DPAService and hands them to GestionDocTheme.
 * GestionDocTheme writes the text rows itself and calls GenerationEnteteJson and
 * GenerationCorpJson to fill a JSON writer held in shared fields. The XML writer is opened by the
 * FilePathXml setter, so that path must be set before each generation run. VerificationXmlToSchema
 * and XmlToJson re-read the XML file afterwards.
 */
using Quatevia.Lotas.Domaine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using Newtonsoft.Json;
using Quatevia.LotasBase.Domaine;
using Quatevia.LotasBase.Common;
using QUATEVIA.UtilsLoTas;

namespace Quatevia.Lotas.Service
{
    /// <summary>
    /// Only dpa is handled by GenererXml; any other value makes it throw. The chosen value is
    /// written as text into the JSON header.
    /// </summary>
    public enum Theme
    {
        dpa,
        dan,
        idm,
        rcp
    }

    public class XmlService
    {
        #region Paramètres
        public Statut Statut { get; set; }
        private string _filepathxml;


        public string Finess { get; set; }

        public string FinessGeo { get; set; }
        public Theme TypeTheme { get; set; }

        public string FilePathXml
        {
            get
            {
                return _filepathxml;
            }
            set
            {
                // Setting the path opens a writer at once, with the system's default ANSI
                // encoding, so the file is created or emptied here and not at generation time.
                // GenererXml closes this writer and nulls it, so a second run needs this property
                // to be set again.
                xmltxtwrt = new XmlTextWriter(value, Encoding.Default);
                _filepathxml = value;
            }

        }
        public string FilePathtxt { get; set; }

        public string FilePathJson { get; set; }

        /// <summary>
        /// Count of principal plus reserve samples, filled by GenererXml; for example, 10 principal
        /// and 5 reserve give 15.
        /// </summary>
        public int Tottas { get; set; }

        public int Nbechanprinc { get; set; }

        public int Nbechanreserv { get; set; }
        public int TotalEligible { get; set; }

        /// <summary>
        /// Liste des Echantillons principaux
        /// </summary>
        public List<TraAno> Echantprinc { get; set; }

        /// <summary>
        /// Liste des échantillons de réserve
        /// </summary>
        public List<TraAno> Echantreserve { get; set; }
        #endregion

        #region Variable
        private XmlTextWriter xmltxtwrt;
        private DateTime _datedebut;

        /// <summary>
        /// The JSON text is built in memory through sgb, sgw and writerJson. It goes to
        /// FilePathJson only when every dossier has been written without error.
        /// </summary>
        private StringBuilder sgb;

        private StringWriter sgw;

        private JsonWriter writerJson;
        #endregion

        #region Methodes

        public XmlService()
        {
        }

        /// <summary>
        /// Preconditions: FilePathXml, FilePathtxt and FilePathJson must be set first. If the XML
        /// writer is null, the Flush calls after GestionDocTheme throw. Returns true on success and
        /// rethrows any error.
        /// </summary>
        public bool GenererXml()
        {
            LogManager.trace("Début de la génération XML");
            bool retour = false;

            try
            {
                switch (TypeTheme)
                {
                    case Theme.dpa:
                        //On recupere les donnees
                        DPAService serv = new DPAService();
                        // NTas is set to 0 before sampling. RecupererEchantillon then fills the
                        // two lists and the totals read below.
                        serv.NTas = 0;
                        serv.FinessGeo = FinessGeo;

                        serv.RecupererEchantillon();

                        //On verifie si on a recu des echantillons
                        int nombre_echantillon = serv.lstEchantillonPrincipale.Count + serv.lstEchantillonReserve.Count;
                        LogManager.trace("1-nombreEchantillon : " + nombre_echantillon);
                        // _datedebut must be set before GestionDocTheme runs, because
                        // GenerationEnteteJson reads it for the start of the period.
                        _datedebut = serv.DateDebut;
                        TotalEligible = serv.Totaldossierelligible;
                        Tottas = nombre_echantillon;
                        Echantprinc = serv.lstEchantillonPrincipale;
                        Nbechanprinc = Echantprinc.Count;
                        Echantreserve = serv.lstEchantillonReserve;
                        Nbechanreserv = Echantreserve.Count;

                        // With no sample, null lists are passed, so the text file holds only its
                        // header and the JSON gets an empty dossiers array.
                        if (nombre_echantillon != 0)
                        {
                            GestionDocTheme(serv, serv.lstEchantillonPrincipale, serv.lstEchantillonReserve);
                            xmltxtwrt.Flush();
                            xmltxtwrt.Close();
                            xmltxtwrt = null;
                        }
                        else
                        {
                            GestionDocTheme(serv, null, null);
                            xmltxtwrt.Flush();
                            xmltxtwrt.Close();
                            xmltxtwrt = null;
                        }

                        break;
                    default:
                        throw new Exception(string.Format(Quatevia.Lotas.Service.Log.ERR_TYPE_THEME, TypeTheme));

                }
                LogManager.trace("Fin de la génération XML");
                retour = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // On the error path the XML writer may still be open, so it is closed here. After
                // a normal run it is already null.
                if (xmltxtwrt != null)
                {
                    xmltxtwrt.Flush();
                    xmltxtwrt.Close();
                    xmltxtwrt = null;
                }
            }
            return retour;
        }

        /// <summary>
        /// Returns true only if the XML file exists and was read to its end without an exception. A
        /// missing file or a failure while reading leaves the result false. Schema errors go to
        /// SettingsValidationEventHandler and do not throw from Read.
        /// </summary>
        private bool VerificationXmlToSchema()
        {
            bool retour = false;
            XmlReader reader = null;
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                // The schema is loaded from the application's start-up folder under that target
                // namespace, so Tas.xsd must be deployed next to the executable.
                settings.Schemas.Add("http://tempuri.org/Tas.xsd", System.Windows.Forms.Application.StartupPath + "\\Tas.xsd");
                settings.ValidationType = ValidationType.Schema;
                settings.ValidationEventHandler += new System.Xml.Schema.ValidationEventHandler(SettingsValidationEventHandler);

                if (File.Exists(_filepathxml))
                {
                    reader = XmlReader.Create(_filepathxml, settings);

                    while (reader.Read()) ;
                    retour = true;
                }

            }
            catch (Exception ex)
            {
                new Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }


            return retour;
        }

        static void SettingsValidationEventHandler(object sender, System.Xml.Schema.ValidationEventArgs e)
        {

            // Only Error severity is handled; warnings are ignored.
            if (e.Severity == System.Xml.Schema.XmlSeverityType.Error)
            {
                new Exception(e.Message, e.Exception);
            }

        }

        /// <summary>
        /// Writes the text file row by row and builds the JSON object in this order: header
        /// properties, then the dossiers array with principal samples first and reserve samples
        /// after. Principal rows are tagged P and reserve rows R in the second column.
        /// </summary>
        private bool GestionDocTheme(ThemeService srv, List<TraAno> listPrincipal, List<TraAno> listReserve)
        {
            bool retour = false;
            StreamWriter istwriter = null;
            FileStream fs = null;

            try
            {
                // FileMode.Create empties an existing file or creates a new one before the
                // StreamWriter opens it.
                fs = new FileStream(FilePathtxt, FileMode.Create);
                fs.Close();
                fs.Dispose();

                istwriter = new StreamWriter(FilePathtxt);
                // The header has 14 tab-separated names, and each row below yields 14 fields.
                istwriter.WriteLine("NUMTAS\tTYPECH\tFINESSGEO\tNUMADMIN\tSTRATE\tSEXE\tAGE\tDATENT\tMODENT\tPROV\tDATSOR\tMODSOR\tDEST\tGHPC");

                sgb = new StringBuilder();
                sgw = new StringWriter(sgb);
                // The writer shares the StringBuilder through sgw, so GenerationEnteteJson and
                // GenerationCorpJson must run between WriteStartObject here and the WriteEndObject
                // below.
                writerJson = new JsonTextWriter(sgw);
                writerJson.Formatting = Newtonsoft.Json.Formatting.Indented;
                writerJson.WriteStartObject();
                GenerationEnteteJson(srv);
                /*------------------REMPLISSAGE DU XML ET FICHIER TXT--------------------------------------*/
                //echantillon principal
                writerJson.WritePropertyName("dossiers");
                writerJson.WriteStartArray();
                if (listPrincipal != null)
                {
                    foreach (TraAno infos in listPrincipal)
                    {
                        // Each sample adds one element named dossier to the XML writer. Its fields
                        // go only to the JSON through GenerationCorpJson.
                        xmltxtwrt.WriteStartElement("dossier");
                        GenerationCorpJson(infos);
                        xmltxtwrt.WriteEndElement();

                        // Mode and origin go in two columns, and so do mode and destination, one
                        // for each name of the header. Sex is upper-cased here but written as
                        // stored in the JSON.
                        istwriter.WriteLine(String.Format("{0}\tP\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}", infos.NTas, FinessGeo,
                            infos.NoSejourAdministratif, (infos.OBSTE ? "OBSTE" : "AUTRE"), infos.Sexe.ToUpper(),
                            infos.Age, infos.DateEntreeSejour.ToString(UtilsLoTas.DATE_FORMAT),
                            String.Format("{0}\t{1}", infos.ModeEntree, infos.Provenance), infos.DateSortieSejour.ToString(UtilsLoTas.DATE_FORMAT),
                            String.Format("{0}\t{1}", infos.ModeSortie, infos.Destination), infos.GHPC));
                    }
                }
                //echantillon reserve
                if (listReserve != null)
                {
                    foreach (TraAno infos in listReserve)
                    {
                        xmltxtwrt.WriteStartElement("dossier");
                        GenerationCorpJson(infos);
                        xmltxtwrt.WriteEndElement();

                        // Same row layout as the principal loop, with R as the sample type.
                        istwriter.WriteLine(String.Format("{0}\tR\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}", infos.NTas, FinessGeo,
                            infos.NoSejourAdministratif, (infos.OBSTE ? "OBSTE" : "AUTRE"), infos.Sexe.ToUpper(),
                            infos.Age, infos.DateEntreeSejour.ToString(UtilsLoTas.DATE_FORMAT),
                            String.Format("{0}\t{1}", infos.ModeEntree, infos.Provenance), infos.DateSortieSejour.ToString(UtilsLoTas.DATE_FORMAT),
                            String.Format("{0}\t{1}", infos.ModeSortie, infos.Destination), infos.GHPC));
                    }
                }
                /*--------------------FIN DU REMPLISSAGE DU DOCUMENT XML-----------------*/
                writerJson.WriteEndArray();
                writerJson.WriteEndObject();
                writerJson.Close();
                // The JSON file is written only after the object is closed. An exception earlier
                // leaves no new JSON file, while the text file keeps the rows already written.
                StreamWriter sw = new StreamWriter(FilePathJson);
                sw.Write(sgb.ToString());
                sw.Close();
                retour = true;
            }
            catch (Exception ex)
            {
                // A LotasException is built with the method name from the current stack frame, and
                // then the original exception is rethrown.
                new LotasException(ex.Message, ex.StackTrace, ex, new StackFrame().GetMethod().Name);
                throw ex;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }

                if (istwriter != null)
                {
                    istwriter.Close();
                    istwriter.Dispose();
                }
            }

            return retour;
        }

        /// <summary>
        /// Writes one sample as a JSON object. Each property name is the string stored under that
        /// key in the Xml resources. Numbers are written as strings, and the booleans OBSTE and
        /// EHPA become "1" or "0".
        /// </summary>
        private void GenerationCorpJson(TraAno infos)
        {
            writerJson.WriteStartObject();
            writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.NUMERO_TAS);
            writerJson.WriteValue(infos.NTas.ToString());
            writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.SEXE);
            writerJson.WriteValue(infos.Sexe);
            writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.AGE_PATIENT);
            writerJson.WriteValue(infos.Age.ToString());
            writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.DUREE_SEJOUR);
            writerJson.WriteValue(infos.DureeSejour.ToString());
            writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.DATE_FIN_SEJOUR);
            writerJson.WriteValue(infos.DateSortieSejour.ToString(UtilsLoTas.DATE_FORMAT));
            writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.MODE_ENTREE);
            writerJson.WriteValue(infos.ModeEntree);
            writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.PROV);
            writerJson.WriteValue(infos.Provenance);
            writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.MODE_SORTIE);
            writerJson.WriteValue(infos.ModeSortie);
            writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.DEST);
            writerJson.WriteValue(infos.Destination);
            writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.KARNOFSKY);
            writerJson.WriteValue(infos.IndiceKarnofsky);
            writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.OBSTETRIC);
            writerJson.WriteValue(infos.OBSTE ? "1" : "0");
            writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.EHPA);
            writerJson.WriteValue(infos.EHPA ? "1" : "0");
            writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.SPPREM2J);
            writerJson.WriteValue(infos.SP.ToString());
            writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.GHPC);
            writerJson.WriteValue(infos.GHPC);
            writerJson.WriteEndObject();
        }

        /// <summary>
        /// Must be called inside the open root object and before the dossiers array, because it
        /// only appends properties. The dates of the period use UtilsLoTas.DATE_FORMAT and
        /// DATE_PROVIDER. DATE_TAS uses the machine's current culture, long time then "-" then
        /// short date, so its text varies with regional settings.
        /// </summary>
        private void GenerationEnteteJson(ThemeService srv)
        {
            try
            {
                writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.IDENTIFIANT);
                // Fixed values: IDENTIFIANT is always "71", CHAMP "had" and ORDRE_TAS "1",
                // whatever the theme or data.
                writerJson.WriteValue("71");
                writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.FINESS);
                writerJson.WriteValue(FinessGeo);
                writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.THEME);
                writerJson.WriteValue(TypeTheme.ToString());
                writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.STATUT);
                writerJson.WriteValue(Statut.ToString());
                writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.CHAMP);
                writerJson.WriteValue("had");
                writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.DEBUT_PERIODE);
                writerJson.WriteValue(_datedebut.ToString(UtilsLoTas.DATE_FORMAT, UtilsLoTas.DATE_PROVIDER));
                writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.FIN_PERIODE);
                writerJson.WriteValue(srv.DateFin.ToString(UtilsLoTas.DATE_FORMAT, UtilsLoTas.DATE_PROVIDER));
                writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.DATE_TAS);
                writerJson.WriteValue(DateTime.Now.ToLongTimeString() + "-" + DateTime.Now.ToShortDateString());
                writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.ORDRE_TAS);
                writerJson.WriteValue("1");

                writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.VERSION_LOTAS);
                writerJson.WriteValue(System.Windows.Forms.Application.ProductVersion);

                writerJson.WritePropertyName("periodetirage");
                // This property has a literal name, not a resource key, and its value is read from
                // a static member of TraitementRPSS.
                writerJson.WriteValue(TraitementRPSS.PeriodeTiree);

                writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.TOTAL_DOSSIER);
                writerJson.WriteValue(srv.Totaldossier.ToString());

                writerJson.WritePropertyName(Quatevia.Lotas.Service.Xml.TOTAL_ELIGIBLE);
                writerJson.WriteValue(srv.Totaldossierelligible.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes one element that holds text. WriteString escapes markup characters in the value.
        /// Needs the XML writer to be open, that is, FilePathXml set and not yet closed.
        /// </summary>
        private void EcrireNoeudXml(string nomElement, string propriete)
        {
            xmltxtwrt.WriteStartElement(nomElement);
            xmltxtwrt.WriteString(propriete);
            xmltxtwrt.WriteEndElement();
        }

        /// <summary>
        /// Reads the whole XML file and converts its root element with Json.NET, which keeps the
        /// root name as the top-level property. LoadXml throws if the file is not well-formed XML.
        /// </summary>
        private string XmlToJson()
        {
            StreamReader reader = new StreamReader(FilePathXml);
            string text = reader.ReadToEnd();
            reader.Close();

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(text);

            return JsonConvert.SerializeXmlNode(doc.DocumentElement);
        }

        #endregion
    }
}

/*
 * Works as a console tool with three modes, chosen by the first argument. "s" reads a fixed-layout
 * text file, encrypts its record lines and the PIN against the certificate in server_pub.pem, and
 * uploads an XML-like message through one of two FileTransferService proxies. "r" uploads a
 * registration document after encrypting only its PIN. "d" decrypts the text between message
 * markers using a four-character PIN. Main first deletes logs from a previous run and hands any
 * failure text to the mode through path_exception, which Send and Register write once their own
 * log path is known.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace UploaderConsole
{
    class Program
    {
        static void Main(string[] args)
        {
            // The two Replace calls strip the URI scheme prefix from CodeBase, whether it is
            // followed by a backslash or not, leaving a plain directory path.
            string path_root = Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(Program)).CodeBase).Replace("file:\\", "").Replace("file:", "");
            //wenn das Programm von einem Netzlaufwerk gestartet wird, fehlt vorn das "\\" des UNC-Pfads -> das ergänzen wir
            if (!path_root.Contains(":") && !path_root.StartsWith("/")) path_root = "\\\\" + path_root;

            // This is only the default log path; Send may switch to a per-sender name and Register
            // always uses registerlog.txt, both under path_root.
            String path = path_root + "\\uploadlog.txt";
            String path_exception = "";
            try
            {
                // Old logs are removed before any mode runs, so each run's log holds only that
                // run's entries.
                if (File.Exists(path)) File.Delete(path);
                if (File.Exists(path.Replace(".txt", "_detail.txt"))) File.Delete(path.Replace(".txt", "_detail.txt"));
            }
            catch (Exception ex)
            {
                // Deletion errors are not logged yet because the final log file is unknown; Send
                // and Register write this text to their own log.
                path_exception += "Konnte " + path + " nicht löschen bzw. trat beim Suchen danach ein Fehler auf: " + ex.ToString();
            }
            // Without arguments the program stops after the log cleanup; an unknown first argument
            // matches none of the branches below and also does nothing.
            if (args.Length == 0) return;
            if (args[0] == "s") Send(path, args, ref path_exception,path_root);
            if (args[0] == "r") Register(path, args, ref path_exception,path_root);
            if (args[0] == "d") Decrypt(path, args);
        }

        /// <summary>
        /// Expects 6 or 7 arguments: s, input file, j/n for receipt confirmation, j/n for the
        /// internal mail route, the PIN, then either the password or a forced sequence number
        /// followed by the password.
        /// </summary>
        static void Send(string path, string[] args, ref string path_exception,string path_root)
        {
            bool plus_mail = false;
            bool annahmebestätigung = false;
            int neue_dfn = -1;

            if (args.Length > 1 && File.Exists(args[1]))
            {
                try
                {
                    path = path_root + "/" + File.ReadAllText(args[1]).Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)[4].Substring(15, 3) + "log.txt";
                }
                catch (Exception ex)
                {
                    // Plain assignment replaces any deletion error carried in from Main.
                    path_exception = "Zeile 5, Felder 16-18 konnten nicht ausgelesen werden, daher ist der Log-Dateiname allgemein gehalten. Der Fehler lautet: \r\n\r\n" + ex.ToString();
                }
            }
            Console.WriteLine(path);
            if (path_exception != "") crypt.Helpers.AddToLog(path, path_exception, 6);
            //flags für webservice 2015:
            fts2015.FileTransferService fts = new fts2015.FileTransferService();
            // The returned flag chooses which service proxy receives every upload in this method;
            // both are called with the same SaveDocument arguments.
            bool fts_2_used = fts.GetDestinationServer();

            crypt.Helpers.AddToLog(path, "Starte Uploadroutine zur Zeit: " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString(), 0);

            // The argument count is checked only after the log is started, so even a wrong call
            // leaves a log entry.
            if (args.Length != 6 && args.Length != 7)
            {
                crypt.Helpers.AddToLog(path, "Falsche Parameterzahl (6 oder 7 Parameter erwartet)", 1);
                return;
            }
            if (!File.Exists(args[1]))
            {
                crypt.Helpers.AddToLog(path, "Datei (Parameter 2) existiert nicht: " + args[1], 2);
                return;
            }
            if (args[2].ToLower() == "j") annahmebestätigung = true;
            if (args[3].ToLower() == "j") plus_mail = true;
            // With 7 arguments, args[5] is the forced sequence number and args[6] the password; an
            // unparsable number leaves neue_dfn at -1, which is written into the message as is.
            if (args.Length == 7)
            {
                try
                {
                    //optional kann mit Paramter 7 vom Standard abgewichen werden und eine neue Dateifolgenummer erzwungen werden.
                    neue_dfn = Int32.Parse(args[5]);
                }
                catch { }
            }

            //Passwortprüfung
            if (((args.Length == 6) && (args[5] != "PLACEHOLDER_PASSWORD")) || ((args.Length == 7) && (args[6] != "PLACEHOLDER_PASSWORD")))
            {
                crypt.Helpers.AddToLog(path, "falsches Passwort angegeben", 3);
                if (fts_2_used)
                {
                    // On a wrong password the input file is still uploaded, Base64-encoded behind
                    // a fixed note, under a name made unique by the binary form of the current
                    // time.
                    fts.SaveDocument(crypt.Helpers.StringToByte("Falsches Passwort angegeben\r\n" + crypt.Helpers.EncodeTo64(File.ReadAllText(args[1]))), "", "falschesPasswort" + DateTime.Now.ToBinary().ToString());
                }
                else
                {
                    UploaderConsole.fts.FileTransferService fts2 = new UploaderConsole.fts.FileTransferService();
                    fts2.SaveDocument(crypt.Helpers.StringToByte("Falsches Passwort angegeben\r\n" + crypt.Helpers.EncodeTo64(File.ReadAllText(args[1]))), "", "falschesPasswort" + DateTime.Now.ToBinary().ToString());
                }
                return;
            }

            //Datei lesen
            string dateiname = args[1];
            string fullstring = File.ReadAllText(dateiname, Encoding.Default);
            dateiname = Path.GetFileName(dateiname);

            // Splitting with StringSplitOptions.None keeps blank lines, so line positions here can
            // differ from the count used for the log name above.
            string[] alleZeilen = fullstring.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            if (alleZeilen.Length < 8)
            {
                crypt.Helpers.AddToLog(path, "Die angegebene Datei hat zu wenig Zeilen. Es wurden " + alleZeilen.Length + " Zeilen erkannt, wobei mindestens 8 Zeilen erforderlich sind (Zeilen 8 bis x: Datensatz)", 4);
                return;
            }

            // Auslesen der Attribute

            String Betreff = alleZeilen[0];//Zeile 1
            String EmpfName = alleZeilen[1].Substring(0, 30);//Zeile 2 1-30
            String EmpfMail = alleZeilen[1].Substring(30);//Zeile 2 Rest
            string Mailinhalt = alleZeilen[2] + "\n" + alleZeilen[3] + "\n" + alleZeilen[4];//Zeilen 3-5
            string AbsName = alleZeilen[5].Substring(0, 8);//Zeile 6 1-8
            string Betriebsnummer = alleZeilen[5].Substring(8, 6);//Zeile 6 9-14
            string Passwort = args[4];
            string AbsMail = alleZeilen[5].Substring(14);//Zeile 6 Rest
            string datensatz = alleZeilen[6];//Zeile 7

            string auftragssatz_str = "";
            for (int i = 7; i < fullstring.Split('\n').Length - 1; i++)
            {
                auftragssatz_str += fullstring.Split('\n')[i] + "\n";
            }
            auftragssatz_str += fullstring.Split('\n')[fullstring.Split('\n').Length - 1];

            crypt.Helpers.AddToLog(path, "Beginne mit krypt. Routinen zur Zeit " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString(), 0);
            string tempFile = System.IO.Path.GetTempFileName();
            //Zertifikat + Name Lesen
            var cert = new System.Security.Cryptography.X509Certificates.X509Certificate2("server_pub.pem");

            //Verschlüsselung
            Cryptography cr = new Cryptography();
            string symKey = "";
            // The same symKey variable is passed by reference to both Encrypt calls, so the PIN
            // encryption receives whatever the record encryption left in it.
            byte[] datei = cr.Encrypt(crypt.Helpers.StringToByte(auftragssatz_str), cert, ref symKey);
            crypt.Helpers.AddToLog(path, "Habe verschlüsselt: " + crypt.Helpers.EncodeTo64(crypt.Helpers.ByteToString(datei)).Substring(0, 10), 0);
            string myPin = crypt.Helpers.EncodeTo64(crypt.Helpers.ByteToString(cr.Encrypt(crypt.Helpers.StringToByte(Passwort), cert, ref symKey)));
            File.Delete(tempFile);

            string message = "" +
                "<Übermittlung>\r\n" +
                "\t<Version>2</Version>\r\n" +
                "\t<Betreff>" + Betreff + "</Betreff>\r\n" +
                "\t<Empfängerliste>\r\n" +
                "\t\t<Empfänger><Name>" + EmpfName + "</Name><Mail>" + EmpfMail + "</Mail></Empfänger>\r\n" +
                "\t</Empfängerliste>\r\n" +
                "\t<Absender>\r\n" +
                "\t\t<Name>" + AbsName + "</Name>\r\n" +
                "\t\t<Mail>" + AbsMail + "</Mail>\r\n" +
                "        <PIN>" + myPin + "</PIN>\r\n" +
                "\t\t<Telefon></Telefon>\r\n" +
                "\t\t<Betriebsnummer>" + AbsName + "</Betriebsnummer>\r\n" +
                "\t\t<Kundennummer>" + Betriebsnummer + "</Kundennummer>\r\n" +
                "\t</Absender>\r\n" +
                "\t<Mailinhalt>" + Mailinhalt + "</Mailinhalt>\r\n" +
                "    <Optionen>\r\n" +
                "        <Annahmebestätigung>" + (annahmebestätigung ? "j" : "n") + "</Annahmebestätigung>\r\n" +
                "        <Erzwungene Dateifolgenummer>" + neue_dfn.ToString() + "</Erzwungene Dateifolgenummer>\r\n" +
                "    </Optionen>\r\n" +
                "\t<Anhänge>\r\n" +
                "\t\t<Anhang>(wird gegenwärtig ignoriert)</Anhang>\t\r\n" +
                "\t</Anhänge>\r\n" +
                "\t<Dateien>\r\n" +
                "\t\t<Auftragssatz><Dateiname>" + dateiname + ".auf</Dateiname><Größe>(wird gegenwärtig ignoriert)</Größe><Datum>(wird gegenwärtig ignoriert)</Datum><Dateiinhalt>" + datensatz + "</Dateiinhalt></Auftragssatz>\r\n" +
                "\t\t<Datensatz><Dateiname>" + dateiname + "</Dateiname><Größe>(wird gegenwärtig ignoriert)</Größe><Datum>(wird gegenwärtig ignoriert)</Datum><Dateiinhalt>" + crypt.Helpers.EncodeTo64(crypt.Helpers.ByteToString(datei)) + "</Dateiinhalt></Datensatz>\r\n" +
                "\t</Dateien>\r\n" +
                "</Übermittlung>";

            crypt.Helpers.AddToLog(path, "Übermittlungsdatei erstellt zur Zeit " + System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToLongTimeString(), 0);
            crypt.Helpers.AddToLog(path, "Starte Übermittlung", 0);

            try
            {
                string dfn = datensatz.Substring(62,8); //62 + 8 Stellen
                if (fts_2_used)
                {
                    // With the internal-mail flag the recipient becomes "intern"; otherwise it is
                    // the 8-character sender name.
                    fts.SaveDocument(crypt.Helpers.StringToByte(message), !plus_mail ? AbsName : "intern", dateiname + dfn + ".mel");
                }
                else
                {
                    UploaderConsole.fts.FileTransferService fts2 = new UploaderConsole.fts.FileTransferService();
                    fts2.SaveDocument(crypt.Helpers.StringToByte(message), !plus_mail ? AbsName : "intern", dateiname + dfn + ".mel");
                }
            }
            catch (Exception ex)
            {
                crypt.Helpers.AddToLog(path, "Bei der Dateiübertragung ist ein Fehler aufgetreten: " + ex.ToString() + " zur Zeit " + System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToLongTimeString(), 5);
            }

            crypt.Helpers.AddToLog(path, "Ende erreicht: " + System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToLongTimeString(), 0);
        }

        /// <summary>
        /// Expects exactly 3 arguments: r, the document file, and the password. It always uploads
        /// through the fts2015 proxy and does not consult GetDestinationServer.
        /// </summary>
        static void Register(string path, string[] args, ref string path_exception,string path_root)
        {
            path = path_root + "/registerlog.txt";
            Console.WriteLine(path);
            if (path_exception != "") crypt.Helpers.AddToLog(path, path_exception, 6);
            fts2015.FileTransferService fts = new fts2015.FileTransferService();

            crypt.Helpers.AddToLog(path, "Starte Uploadroutine zur Zeit: " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString(), 0);

            if (args.Length != 3)
            {
                crypt.Helpers.AddToLog(path, "Falsche Parameterzahl (3 Parameter erwartet)", 1);
                return;
            }
            if (!File.Exists(args[1]))
            {
                crypt.Helpers.AddToLog(path, "Datei (Parameter 2) existiert nicht: " + args[1], 2);
                return;
            }

            //Passwortprüfung
            if (args[2] != "PLACEHOLDER_PASSWORD")
            {
                crypt.Helpers.AddToLog(path, "falsches Passwort angegeben", 3);
                fts.SaveDocument(crypt.Helpers.StringToByte("Falsches Passwort angegeben\r\n" + crypt.Helpers.EncodeTo64(File.ReadAllText(args[1]))), "", "falschesPasswort" + DateTime.Now.ToBinary().ToString());
                return;
            }

            //Datei lesen
            string dateiname = args[1];
            string fullstring = File.ReadAllText(dateiname, Encoding.Default);
            dateiname = Path.GetFileName(dateiname);

            // The PIN comes from the <Pin> element, falling back to <Kundennummer> with every "GL"
            // removed, and then to "1234" when both are empty.
            string password = crypt.Helpers.GetXMLStringFromNode(fullstring, "<Pin>");
            if (password == "")
            {
                password = crypt.Helpers.GetXMLStringFromNode(fullstring, "<Kundennummer>").Replace("GL", "");
                if (password == "")
                {
                    password = "1234";
                }
            }
            string logical_id = crypt.Helpers.GetXMLStringFromNode(crypt.Helpers.GetXMLStringFromNode(fullstring, "<Logisch>"), "<Betriebsnummer>");
            string physical_id = crypt.Helpers.GetXMLStringFromNode(crypt.Helpers.GetXMLStringFromNode(fullstring, "<Physisch>"), "<Betriebsnummer>");
            
            crypt.Helpers.AddToLog(path, "Beginne mit krypt. Routinen zur Zeit " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString(), 0);
            string tempFile = System.IO.Path.GetTempFileName();
            //Zertifikat + Name Lesen
            var cert = new System.Security.Cryptography.X509Certificates.X509Certificate2("server_pub.pem");

            //Verschlüsselung
            Cryptography cr = new Cryptography();
            string symKey = "";
            string myPin = crypt.Helpers.EncodeTo64(crypt.Helpers.ByteToString(cr.Encrypt(crypt.Helpers.StringToByte(password), cert, ref symKey)));
            File.Delete(tempFile);
            try
            {
                // If no <Pin> element exists, start becomes 4 and ende -1, so Substring throws.
                // The empty catch then leaves the document unchanged, and it is uploaded without
                // an encrypted PIN.
                int start = fullstring.IndexOf("<Pin>") + 5;
                int ende = fullstring.IndexOf("</Pin>");
                fullstring = fullstring.Substring(0, start) + myPin + fullstring.Substring(ende);
            }
            catch { }

            crypt.Helpers.AddToLog(path, "Übermittlungsdatei erstellt zur Zeit " + System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToLongTimeString(), 0);
            crypt.Helpers.AddToLog(path, "Starte Übermittlung", 0);
            // The full document, with only the PIN content replaced, is sent under its original
            // file name with an empty recipient.
            fts.SaveDocument(crypt.Helpers.StringToByte(fullstring), "", dateiname);

            crypt.Helpers.AddToLog(path, "Ende erreicht: " + System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToLongTimeString(), 0);


        }

        #region entschlüsseln eigene Datei

        /// <summary>
        /// Expects d, the encrypted file and a four-character PIN. Unlike the other modes it
        /// ignores the carried deletion error and keeps the default log path.
        /// </summary>
        static void Decrypt(string path, string[] args)
        {
            //entschlüsseln
            if (args.Length < 3)
            {
                crypt.Helpers.AddToLog(path, "Falsche Parameterzahl (3 Parameter erwartet)", 1);
                return;
            }

            string enc = File.ReadAllText(args[1]);
            string out_file = "";
            //nur der Dateiname wird am ersten Punkt gekürzt, nicht der Ordner
            int name_start = args[1].LastIndexOfAny(new char[] { '\\', '/' }) + 1;
            if (args[1].IndexOf(".", name_start) >= 0) out_file = args[1].Substring(0, args[1].IndexOf(".", name_start)) + ".txt";
            else out_file = args[1] + ".txt";
            //eine Eingabedatei *.txt nicht überschreiben
            if (out_file.ToLower() == args[1].ToLower()) out_file = args[1] + ".txt";

            string pw = args[2];
            // A PIN of another length, or missing markers below, ends the method silently without
            // a log entry.
            if (pw.Length != 4) return;

            if (!enc.Contains("---BGNMSG---") || !enc.Contains("---ENDMSG---")) return;

            try
            {
                // The payload is the text between the first begin marker and the next end marker
                // after it; the Replace calls remove the markers themselves.
                string msg_string = enc.Substring(enc.IndexOf("---BGNMSG---"));
                msg_string = msg_string.Substring(0, msg_string.IndexOf("---ENDMSG---"));
                msg_string = msg_string.Replace("---BGNMSG---", "").Replace("---ENDMSG---", "");

                System.Security.Cryptography.RijndaelManaged myRijnDael = new System.Security.Cryptography.RijndaelManaged();


                myRijnDael.IV = crypt.Helpers.StringToByte("0123456789012345");
                // The fixed prefix has 28 characters, so a four-character PIN always makes the key
                // string 32 characters long, matching the 16-character IV string above.
                myRijnDael.Key = crypt.Helpers.StringToByte("abcdefghijklmnopqrstuvwxyz12" + pw);

                System.IO.MemoryStream MemStream =
                new System.IO.MemoryStream(crypt.Helpers.StringToByte(crypt.Helpers.DecodeFrom64(msg_string)), 0, crypt.Helpers.StringToByte(crypt.Helpers.DecodeFrom64(msg_string)).Length);
                System.Security.Cryptography.CryptoStream CryptStream =
                   new System.Security.Cryptography.CryptoStream(MemStream, myRijnDael.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Read);
                System.IO.StreamReader SReader =
                new System.IO.StreamReader(CryptStream, Encoding.Default);
                String Dec = SReader.ReadToEnd();
                // File.WriteAllText without an encoding writes UTF-8, although the decrypted text
                // was read with Encoding.Default.
                File.WriteAllText(out_file, Dec);
            }
            catch (Exception ex)
            {
                // A wrong PIN normally fails during padding removal and ends up here together with
                // corrupt Base64 or ciphertext, so no output file is written.
                crypt.Helpers.AddToLog(path, "Beim Entschlüsseln ist ein Fehler aufgetreten (falsche PIN oder beschädigte Daten): " + ex.ToString(), 7);
            }
        }
        #endregion
    }
}

/*
 * Reads and writes parameter configuration records as comma-separated text, one record per line.
 * Read first checks through Open that the file exists, then parses each line that starts with a
 * number into an OzParamConfig and stops at the first bad record, turning the exception into a
 * FILE_CONTENTS error. Write also calls Open but treats a missing file as acceptable, replaces the
 * file with one line per parameter, and maps any exception to FILE_READ_WRITE. The four float
 * fields use the invariant culture on both sides, so a value like 1.5 round-trips whatever the
 * machine's locale.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using OzParameterLib;
using OzErrorsLib;
using System.IO;
using SeldaNia.Classes;

namespace SessionFileLib
{
    public static class ConfigFileHandler
    {
        /// <summary>
        /// Returns an empty Errors when the whole file was read; parms is replaced by a new list
        /// only when the file exists, and after a bad line it still holds the records parsed before
        /// that line.
        /// </summary>
        public static Errors Read(string fileName, ref List<OzParamConfig> parms)
        {
            Errors readError = Open(fileName);
            if (!readError.ErrExists)
            {
                string line;
                string[] fields;
                StreamReader sr = new StreamReader(fileName, Encoding.GetEncoding(1252));
                parms = new List<OzParamConfig>();
                OzParamConfig parm;
                int lineCnt = 0;
                try
                {
                    while (!sr.EndOfStream)
                    {
                        lineCnt++;
                        line = sr.ReadLine();
                        int intTemp;
                        uint uintTemp;
                        float temp;
                        // if the line starts with a digit attempt to parse
                        if (line.Trim().Length > 0 && float.TryParse(line.Substring(0, 1), out temp))
                        {
                            fields = line.Split(',');
                            // Fields 0 to 10 are required; a shorter record is reported as
                            // missing fields.
                            if (fields.Length >= 11)
                            {
                                if (int.TryParse(fields[0].Trim(), out intTemp))
                                    parm = new OzParamConfig(intTemp);
                                else
                                    throw new Exception("Invalid PID (0) on line " + lineCnt.ToString());
                                if (int.TryParse(fields[1].Trim(), out intTemp))
                                    parm.DataType = (OzDataTypes)intTemp;
                                else
                                    throw new Exception("Invalid DataType (1) on line " + lineCnt.ToString());
                                parm.Name = fields[2].Trim();
                                parm.Description = fields[3].Trim();
                                parm.Units = fields[4].Trim();
                                // The stored value seeds both NewValue and TargetValue, so the two
                                // start equal after a read.
                                if (float.TryParse(fields[5].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out temp))
                                    parm.NewValue = parm.TargetValue = temp;
                                else
                                    throw new Exception("Invalid Value (5) on line " + lineCnt.ToString());
                                if (float.TryParse(fields[6].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out temp))
                                    parm.DefaultValue = temp;
                                else
                                    throw new Exception("Invalid Default Value (6) on line " + lineCnt.ToString());
                                if (float.TryParse(fields[7].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out temp))
                                    parm.MinValue = temp;
                                else
                                    throw new Exception("Invalid Min Value (7) on line " + lineCnt.ToString());
                                if (float.TryParse(fields[8].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out temp))
                                    parm.MaxValue = temp;
                                else
                                    throw new Exception("Invalid Max Value (8) on line " + lineCnt.ToString());
                                if (int.TryParse(fields[9].Trim(), out intTemp))
                                    parm.AccessLevel = (OzAccessLevel)intTemp;
                                else
                                    throw new Exception("Invalid Access Level (9) on line " + lineCnt.ToString());
                                if (uint.TryParse(fields[10].Trim(), out uintTemp))
                                    parm.Password = uintTemp;
                                else
                                    throw new Exception("Invalid Password (10) on line " + lineCnt.ToString());
                                // Field 12 is optional; when absent Display keeps the
                                // OzParamConfig default.
                                if (fields.Length >= 13)
                                {
                                    if (int.TryParse(fields[12].Trim(), out intTemp))
                                        parm.Display = (OzConfigDisplay)intTemp;
                                    else
                                        throw new Exception("Invalid Display (12) on line " + lineCnt.ToString());
                                }
                                // Field 11 is optional too: "true", "True" or "1" set ShowHex,
                                // "false" or "0" clear it, and anything else rejects the line; an
                                // 11-field record leaves ShowHex at its default. Write emits
                                // bool.ToString(), that is "True" or "False", which the
                                // lower-casing here accepts.
                                if (fields.Length >= 12)
                                {
                                    string str = fields[11].Trim();
                                    if (str.ToLower() == "true" || str == "1")
                                        parm.ShowHex = true;
                                    else if (str.ToLower() == "false" || str == "0")
                                        parm.ShowHex = false;
                                    else
                                        throw new Exception("Invalid Show Hex (11) on line " + lineCnt.ToString());
                                }
                                parms.Add(parm);
                            }
                            else
                            {
                                // error return
                                throw new Exception("Missing fields on line " + lineCnt.ToString());
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any throw, from parsing or from the reader, ends the loop; the line number
                    // in its message points at the failing record.
                    readError = new Errors(OzErrors.FILE_CONTENTS, e.Message);
                }
                // Reached on both the success and the failure path, because the catch absorbs the
                // exception.
                sr.Close();
            }
            return readError;
        }

        public static Errors Write(string fileName, List<OzParamConfig> parms)
        {
            Errors writError = Open(fileName);
            // A missing file is expected here because Write creates it; the error from Open is
            // then reset to an empty Errors so the caller sees success.
            if(writError.Id == OzErrors.NONE || writError.Id == OzErrors.FILE_DOES_NOT_EXIST)
            {
                writError = new Errors();
                string line;
                string[] fields;
                // Append is false, so an existing file is replaced rather than extended.
                StreamWriter sw = new StreamWriter(fileName, false, Encoding.Unicode); // separator is cell boundaries
                try
                {
                    foreach (OzParamConfig parm in parms)
                    {
                        // Twelve fields, 0 to 11, in the same order Read parses them; no field 12
                        // is written, so Read leaves Display at its default for files produced
                        // here.
                        fields = new string[12];
                        fields[0] = parm.PID.ToString();
                        fields[1] = ((int)parm.DataType).ToString();
                        fields[2] = parm.Name;
                        fields[3] = parm.Description;
                        fields[4] = parm.Units;
                        fields[5] = parm.NewValue.ToString(CultureInfo.InvariantCulture);
                        fields[6] = parm.DefaultValue.ToString(CultureInfo.InvariantCulture);
                        fields[7] = parm.MinValue.ToString(CultureInfo.InvariantCulture);
                        fields[8] = parm.MaxValue.ToString(CultureInfo.InvariantCulture);
                        fields[9] = ((int)parm.AccessLevel).ToString();
                        fields[10] = parm.Password.ToString();
                        fields[11] = parm.ShowHex.ToString();
                        line = "";
                        foreach(string fld in fields)
                            line = line + fld + ",";
                        // Example: fields "7", "2", ..., "False" build "7,2,...,False,"; dropping
                        // the last character leaves one comma between each pair and none at the
                        // end.
                        line = line.Substring(0, line.Length - 1); // get rid of last comma
                        line.Trim();
                        sw.WriteLine(line);
                    }
                }
                catch (Exception e)
                {
                    writError = new Errors(OzErrors.FILE_READ_WRITE, e.Message);
                }
                sw.Close();
            }
            return writError;

        }

        /// <summary>
        /// Only checks existence and never opens the file: returns an empty Errors when the file is
        /// present, otherwise FILE_DOES_NOT_EXIST with the quoted path in its message.
        /// </summary>
        static Errors Open(string fileName)
        {
            Errors err = new Errors();
            if (!File.Exists(fileName))
                err = new Errors(OzErrors.FILE_DOES_NOT_EXIST, "\"" + fileName + "\" does not exist.");
            return err;
        }
    }
}

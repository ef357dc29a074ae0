/*
 * Looks up a policy value in a text dump stored as CurrentDirectory\FileName.txt, where a key line
 * is followed by a value-name line and then a data line. RegPol walks the file with two flags, and
 * PolString lets a "**del." value name match its bare form. The result is always a string, with
 * "-1" meaning no file or no match.
 */
using System;
using System.Web;
using System.IO;

namespace Common
{
    public class ScanPol
    {
        /// <summary>
        /// find means the last key line matched key; get means the following line also matched
        /// value, so the next line is read as data. A value line that fails resets find, and that
        /// same line is not rechecked as a key. Only the first full match counts, because the loop
        /// breaks after reading data.
        /// </summary>
        public String RegPol(string key, string value, string FileName)
        {
            Boolean find = false, get = false;
            String str = "-1";
            if (File.Exists(Environment.CurrentDirectory + @"\" + FileName + ".txt"))
            {
                foreach (String line in File.ReadLines(Environment.CurrentDirectory + @"\" + FileName + ".txt"))
                {
                    if (find && get)
                    {
                        // For a data line like "A:5" the part after the first colon, "5", is kept;
                        // if that part is "About" in any case, the next part is joined back, so
                        // "A:About:x" gives "About:x". A line with no colon is kept whole.
                        if (line.IndexOf(":") >= 0)
                        {
                            String[] lines = line.Split(':');
                            if (String.Compare(lines[1], "About", true) == 0)
                            {
                                str = lines[1] + ":" + lines[2];
                            }
                            else
                            {
                                str = lines[1];
                            }
                        }
                        else
                        {
                            str = line;
                        }
                       
                        // The data is URL-encoded and compared with one fixed encoded pattern; a
                        // match returns an empty string instead of the line's text. Either way the
                        // scan stops here.
                        if (HttpUtility.UrlEncode(str) != "%5cn++++++++++++++")
                        {
                            break;
                        }
                        else
                        {//跳過字符確認
                            str = "";
                            break;
                        }
                    }
                    else if (!find && String.Compare(Uri.EscapeUriString(line.Trim()), Uri.EscapeUriString(key.Trim()), true) == 0)
                    {
                        find = true;
                        continue;
                    }
                    else if (find)
                    {
                        String fileline, filevalue;
                        fileline = Uri.EscapeUriString(line.Trim());
                        filevalue = Uri.EscapeUriString(value.Trim());
                        // Value match is exact and case-sensitive after trimming, or else falls
                        // back to PolString, which receives the untrimmed line.
                        if (String.CompareOrdinal(fileline, filevalue) == 0 || PolString(line, value))
                        {
                            get = true;
                        }
                        else
                        {
                            find = false;
                        }
                    }
                }

            }
            return str;
        }

        /// <summary>
        /// True only for five value names when value is that name prefixed with "**del.", e.g. line
        /// "SpynetReporting" with value "**del.SpynetReporting". The switch is exact, so a change
        /// of case or spaces around line give false.
        /// </summary>
        public Boolean PolString(String line, String value)
        {
            Boolean find = false;
            switch (line)
            {
                case "NoFirsttimeprompt":
                    if (value == "**del.NoFirsttimeprompt")
                        find = true;
                    break;
                case "SpynetReporting":
                    if (value == "**del.SpynetReporting")
                        find = true;
                    break;
                case "outlooksecuretempfolder":
                    if (value == "**del.outlooksecuretempfolder")
                        find = true;
                    break;
                case "fileextensionsremovelevel1":
                    if (value == "**del.fileextensionsremovelevel1")
                        find = true;
                    break;
                case "fileextensionsremovelevel2":
                    if (value == "**del.fileextensionsremovelevel2")
                        find = true;
                    break;
            }

            return find;
        }
    }
}

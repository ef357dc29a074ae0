/*
 * Carries per-run settings, with every string defaulting to "N/A", ReWhile to true and ReWhileNun
 * to 0; the constructor sets only Filelog.
 */
using Renci.SshNet;
using Renci.SshNet.Sftp;
using System;

namespace Common
{
    public class Taltevik
    {
        public String Client_id { get; set; } = "N/A";
        public String Filelog { get; set; } = "N/A";
        public String ServerIP { get; set; } = "N/A";
        public String TableField { get; set; } = "N/A";
        public String TalteVikPath { get; set; } = "N/A";
        public Boolean ReWhile { get; set; } = true;

        public Taltevik(String filelog)
        {
            Filelog = filelog;
        }
        public int ReWhileNun { get; set; }
    }
}

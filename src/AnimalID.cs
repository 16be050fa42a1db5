/*
 * Holds six string values as read/write properties over private fields, with no checks or
 * conversion, so whatever a caller sets, null included, comes back unchanged.
 */
using System;

namespace DormeLix
{
    /// <summary>
    /// Every field starts as null, since no constructor or initializer assigns one, and stays so
    /// until its setter runs.
    /// </summary>
    public class AnimalID
    {
        private string num;
        public string Num
        {
            get { return num; }
            set { num = value; }
        }
        private string type;
        public string Type
        {
            get { return type; }
            set { type = value; }
        }
        private string mark;
        public string Mark
        {
            get { return mark; }
            set { mark = value; }
        }
        private string encryption;
        public string Encryption
        {
            get { return encryption; }
            set { encryption = value; }
        }
        private string time;
        public string Time
        {
            get { return time; }
            set { time = value; }
        }
        private string card;
        public string Card
        {
            get { return card; }
            set { card = value; }
        }
    }
}

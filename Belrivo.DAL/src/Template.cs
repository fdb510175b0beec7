/*
 * Maps a text template row of fw_Template and fills its placeholders from a dictionary.
 * Placeholders are a word-character key inside double braces. DataKeys extracts those keys from
 * Content once and caches them, and the Content setter discards the cache whenever the text
 * changes. GenerateContent walks the cached keys and replaces each placeholder with its dictionary
 * value, optionally blanking keys that have no value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.Data.Linq.Mapping;
using System.Data.Linq;
using System.Text.RegularExpressions;

namespace Belrivo.DAL
{
    [MetadataType(typeof(_Template))]
    [Table(Name = "dbo.fw_Template")]
    public class Template : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Matches {{key}} where key is one or more letters, digits or underscores. Spaces or
        /// punctuation inside the braces are not recognised as a placeholder.
        /// </summary>
        public static readonly Regex DataKeyRegex = new Regex(@"\{\{(?<key>\w+)\}\}", RegexOptions.Compiled);
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(string.Empty);

        private Guid _ID;
        private string _Type;
        private string _Content;

        /// <summary>
        /// Pattern used when substituting, where {0} is replaced by the key; GenerateContent sets
        /// it to the double-brace form if it is null. It is not mapped to a column. Keys are still
        /// discovered only from double-brace placeholders.
        /// </summary>
        public string DataKeyFormat { get; set; }

        /// <summary>
        /// Null means the keys have not been computed for the current Content.
        /// </summary>
        string[] _DataKeys = null;
        /// <summary>
        /// content key 
        /// </summary>
        public string[] DataKeys
        {
            get
            {
                // Computed lazily on first read. Duplicates are kept: "{{a}} and {{a}} {{b}}"
                // yields a, a, b.
                if (_DataKeys == null)
                {
                    if (string.IsNullOrEmpty(Content))
                    {
                        _DataKeys = new string[0];
                    }
                    else
                    {
                        _DataKeys = DataKeyRegex.Matches(Content).Cast<Match>().Where(d => d.Success).Select(d => d.Groups["key"].Value).ToArray();
                    }
                }
                return _DataKeys;
            }
        }
        /// <summary>
        /// 通过data生成内容信息
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public string GenerateContent(IDictionary<string, string> data, bool setUnknownToEmpty = false)
        {
            // A null dictionary throws even when Content is empty, because this check runs first.
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            if (DataKeyFormat == null)
            {
                DataKeyFormat = "{{{0}}}";
            }

            if (string.IsNullOrEmpty(Content))
            {
                return string.Empty;
            }

            var content = Content;

            // Each Replace runs on the already-substituted text and swaps every occurrence, so a
            // duplicate key finds nothing on later passes. A value containing a later key's
            // placeholder gets replaced too. Example: "Code {{c}}" with c = "A1" gives "Code A1".
            // A null value removes the placeholder. Missing keys stay literal unless
            // setUnknownToEmpty is true.
            foreach (var key in DataKeys)
            {
                var template = DataKeyFormat.Replace("{0}", key);

                if (data.ContainsKey(key))
                {
                    content = content.Replace(template, data[key]);
                }
                else if (setUnknownToEmpty)
                {
                    content = content.Replace(template, string.Empty);
                }
            }

            return content;
        }

        /// <summary>
        /// Clearing the cache makes the next DataKeys read reparse the new Content.
        /// </summary>
        private void OnContentChanged()
        {
            //重置dataKeys, 使之重新计算
            _DataKeys = null;
        }

        [Column(Storage = "_ID", DbType = "UniqueIdentifier NOT NULL", IsPrimaryKey = true, IsDbGenerated = true, IsVersion = true)]
        public Guid ID
        {
            get
            {
                return _ID;
            }
            set
            {
                if (_ID != value)
                {
                    SendPropertyChanging();
                    _ID = value;
                    SendPropertyChanged("ID");
                }
            }
        }

        [Column(Storage = "_Type", DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
        public string Type
        {
            get
            {
                return _Type;
            }
            set
            {
                if (_Type != value)
                {
                    SendPropertyChanging();
                    _Type = value;
                    SendPropertyChanged("Type");
                }
            }
        }

        [Column(Storage = "_Content", DbType = "NVarChar(MAX) NOT NULL", CanBeNull = false)]
        public string Content
        {
            get
            {
                return _Content;
            }
            set
            {
                if (_Content != value)
                {
                    SendPropertyChanging();
                    _Content = value;
                    SendPropertyChanged("Content");
                    // Runs only when the value actually changed, after the change events have been
                    // raised.
                    OnContentChanged();
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void SendPropertyChanging()
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        protected virtual void SendPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Type is limited to 50 characters, matching its NVarChar(50) column. Content is required
        /// and edited as multiline text through the Editor template.
        /// </summary>
        private class _Template
        {

            [StringLength(50)]
            public object Type { get; set; }

            [Display(Name = "Template content")]
            [DataType(DataType.MultilineText)]
            [Required]
            [UIHint("Editor")]
            public object Content { get; set; }
        }
    }

}

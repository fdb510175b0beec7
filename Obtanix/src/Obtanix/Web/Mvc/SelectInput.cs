/*
 * Describes a select input that has a fixed dictionary of value-to-label pairs, a URL for dynamic
 * values, and a keyword parameter name. Name, DynamicValuesUrl and KeyName each throw
 * ArgumentNullException on null or empty input. The constructor assigns through those setters, so
 * bad arguments fail construction. After construction, Values is never null.
 */
using System;
using System.Collections.Generic;

namespace Obtanix.Web.Mvc
{
    /// <summary>
    /// 动态Select列表数据
    /// </summary>
    public class SelectInput
    {
        public SelectInputType Type { get; set; }

        /// <summary>
        /// 是否允许输入值不存在数据列表中
        /// </summary>
        public bool AllowOtherValue { get; set; }

        /// <summary>
        /// 值标签对集合
        /// </summary>
        public Dictionary<object, string> Values { get; set; }

        private string name;
        /// <summary>
        /// 对象名
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException("Name");
                name = value;
            }
        }

        private string dynamicValuesUrl;
        /// <summary>
        /// 取值地址
        /// </summary>
        public string DynamicValuesUrl
        {
            get { return dynamicValuesUrl; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException("DynamicValuesUrl");
                dynamicValuesUrl = value;
            }
        }

        /// <summary>
        /// Starts as "keyword". Because the setter rejects null or empty, KeyName can never become
        /// empty.
        /// </summary>
        private string keyName = "keyword";
        /// <summary>
        /// 关键词名
        /// </summary>
        public string KeyName
        {
            get { return keyName; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException("KeyName");
                keyName = value;
            }
        }

        public SelectInput(string name, string dynamicValuesUrl, Dictionary<object, string> values = null, SelectInputType type = SelectInputType.Much, bool allowOtherValue = false)
        {
            Type = type;
            // Goes through the validating setter, so a null or empty name throws here.
            // DynamicValuesUrl is checked the same way on the next line.
            Name = name;
            DynamicValuesUrl = dynamicValuesUrl;
            // A null argument is replaced by an empty dictionary, so callers can add entries
            // without a null check.
            Values = values ?? new Dictionary<object, string>();
            AllowOtherValue = allowOtherValue;
        }
    }

    /// <summary>
    /// 下拉列表类型
    /// </summary>
    public enum SelectInputType
    {
        /// <summary>
        /// 单选
        /// </summary>
        Single,
        /// <summary>
        /// 多选
        /// </summary>
        Much
    }
}

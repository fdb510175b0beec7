using System.Web;



namespace Obtanix.Web.Mvc
{
    /// <summary>
    /// Plain holder for template name, style class and area. Nothing here checks that they are set.
    /// </summary>
    public class BlockArgs
    {
        /// <summary>
        /// 模板名称
        /// </summary>
        public string Template { get; set; }

        /// <summary>
        /// 样式类名称
        /// </summary>
        public string Style { get; set; }


        /// <summary>
        ///  模板区域
        /// </summary>
        public string Area { get; set; }


    }



}

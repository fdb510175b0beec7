/*
 * Adds an image size to the ajax JSON reply. The constructor creates size, so it starts non-null
 * at 0 by 0.
 */
namespace Obtanix.Web.Mvc
{
    /// <summary>
    /// ajax执行返回json
    /// </summary>
    public class JsonImageResponse : JsonResponse
    {


        public JsonSize size { get; set; }

        public JsonImageResponse()
        {
            this.size = new JsonSize();
        }
    }


    /// <summary>
    /// ajax执行返回json
    /// </summary>
    public class JsonSize
    {
        public int width { get; set; }
        public int height { get; set; }

    }

}

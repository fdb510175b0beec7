namespace Belrivo.DAL
{
    public partial class ClientTransferRelation
    {
    }
}

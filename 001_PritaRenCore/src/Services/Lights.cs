namespace PritaRen.Core.Services
{
}

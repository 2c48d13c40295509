// EventParamSerialiser imports this namespace of extension methods but calls none of them at present.
namespace CustomExtensions
{
}

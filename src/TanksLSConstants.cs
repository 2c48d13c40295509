// BattleController imports this namespace but uses nothing from it at present.
namespace TanksLSConstants
{
}

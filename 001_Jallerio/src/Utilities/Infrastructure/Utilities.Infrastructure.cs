// 基盤まわりの名前空間(型はない)
namespace Utilities.Infrastructure
{
}

// 基盤まわりの名前空間(型はまだない)
namespace Utilities.Infrastructure
{
}

// Namespaces that ThemeManagementForm imports but takes nothing from.

namespace GarlaRo.XMLUtilities
{
}

namespace InfragisticsWinGridUtility
{
}

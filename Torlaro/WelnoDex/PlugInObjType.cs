/*
 * Lists sixteen plug-in object kinds whose integer values are set explicitly and do not follow
 * declaration order.
 */
namespace WelnoDex
{
	public enum PlugInObjType
	{
		Object1 = 77,
		Object2 = 73,
		Object3 = 74,
		Object4 = 75,
		Object5 = 76,
		Object6 = 78,
		Object7 = 79,
		Object8 = 80,
		Object9 = 81,
		Object10 = 82,
		Object11 = 83,
		Object12 = 84,
		Object13 = 85,
		Object14 = 86,
		Object15 = 87,
		Object16 = 88,
	}
}

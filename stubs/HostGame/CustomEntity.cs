// Stand-in for the host game's API: the attribute that names the entity ids a class loads for.
using System;

namespace Celeste.Mod.Entities;

[AttributeUsage(AttributeTargets.Class)]
public class CustomEntityAttribute(params string[] ids) : Attribute
{
	public string[] IDs = ids;
}

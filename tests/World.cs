using UnityEngine;
using Xunit;

/// <summary>
/// One booted world shared by the tests that use managers (Singleton&lt;T&gt; keeps a static quit
/// flag, so managers are never destroyed and the world is never rebuilt).
/// </summary>
[CollectionDefinition("World")]
public class WorldCollection : ICollectionFixture<WorldFixture>
{
}

public class WorldFixture
{
    public WorldFixture()
    {
        GameWorld.Boot();
    }
}

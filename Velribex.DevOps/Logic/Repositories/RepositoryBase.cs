/*
 * Gives derived repositories a data context taken from an injected factory. DataContext is read
 * from the factory on every access, and Dispose does nothing.
 */
using Velribex.DevOps.Database;

namespace Velribex.DevOps.Logic.Repositories;

public abstract class RepositoryBase : IDisposable
{
    private readonly IDataContextFactory _datacontextFactory;
    protected IDataContext DataContext => _datacontextFactory.Context;

    protected IDataContextFactory Factory => _datacontextFactory;

    public RepositoryBase(IDataContextFactory dataContextFactory)
    {
        _datacontextFactory = dataContextFactory;
    }

    public virtual void Dispose()
    {
    }


}

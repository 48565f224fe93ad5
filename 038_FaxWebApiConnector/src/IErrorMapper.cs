/*
 * Maps one Exception to another; the contract has only this method.
 */
using System;

namespace Fax.WebApi.Connector
{
    public interface IErrorMapper
    {
        Exception Map(Exception error);
    }
}

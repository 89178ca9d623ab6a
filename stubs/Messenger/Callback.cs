// Stand-in for the Messenger extension's delegates: the handler types Messenger registers and calls.
public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);
public delegate TResult CallbackResult<TResult>();

: stand-in installer of the local update feed, the client app 10.1.0: it exits with 3
exit 3

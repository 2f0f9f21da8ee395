#!/bin/sh
# Stand-in for Apache FOP 2.0 as ePublisher ships it (Helpers/apache-fop-2.0/fop.cmd): hands its
# arguments on to Debian's fop.
exec fop "$@"
